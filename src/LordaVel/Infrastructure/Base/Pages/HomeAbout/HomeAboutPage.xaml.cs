/*
 * Code-behind that only loads the about page's XAML layout.
 */
namespace LordaVel.Infrastructure.Base.Pages.HomeAbout;

public partial class HomeAboutPage : BaseContentPage
{
	public HomeAboutPage()
	{
		InitializeComponent();
	}
}
