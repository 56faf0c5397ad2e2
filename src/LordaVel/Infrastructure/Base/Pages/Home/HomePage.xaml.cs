/*
 * Code-behind for the home page; it only loads its XAML.
 */
namespace LordaVel.Infrastructure.Base.Pages.Home;

public partial class HomePage : BaseContentPage
{
    public HomePage()
    {
        InitializeComponent();
    }
}
