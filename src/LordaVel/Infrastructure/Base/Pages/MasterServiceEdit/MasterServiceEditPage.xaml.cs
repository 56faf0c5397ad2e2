/*
 * Code-behind page whose constructor only builds its XAML-defined layout.
 */
namespace LordaVel.Infrastructure.Base.Pages.MasterServiceEdit;

public partial class MasterServiceEditPage : BaseContentPage
{
    public MasterServiceEditPage()
    {
        InitializeComponent();
    }
}
