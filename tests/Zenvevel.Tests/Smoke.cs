using Zenvevel.Extensions;

public class HelpersSmoke
{
    [Fact]
    public void ToIntKeepsSign() => Assert.Equal(-5, "-5".ToInt());
}
