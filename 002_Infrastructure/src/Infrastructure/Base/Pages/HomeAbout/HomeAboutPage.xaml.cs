namespace LordaVel.Infrastructure.Base.Pages.HomeAbout;

public partial class HomeAboutPage
{
	public HomeAboutPage()
	{
	}
}
