/*
 * BaseContentPage's constructor sets the view model before InitializeComponent loads the XAML.
 */
namespace LordaVel.Infrastructure.Base.Pages.MasterContactEdit;

public partial class MasterContactEditPage : BaseContentPage
{
    public MasterContactEditPage()
    {
        InitializeComponent();
    }
}
