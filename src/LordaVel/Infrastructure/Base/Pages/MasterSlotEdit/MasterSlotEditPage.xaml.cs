/*
 * Code-behind page whose constructor only builds its XAML-defined layout.
 */
namespace LordaVel.Infrastructure.Base.Pages.MasterSlotEdit;

public partial class MasterSlotEditPage : BaseContentPage
{
	public MasterSlotEditPage()
	{
		InitializeComponent();
	}
}
