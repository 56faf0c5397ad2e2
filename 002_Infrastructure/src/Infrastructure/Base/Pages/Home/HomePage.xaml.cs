namespace LordaVel.Infrastructure.Base.Pages.Home;

public partial class HomePage : BaseContentPage
{
}
