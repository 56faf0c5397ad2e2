/*
 * Code-behind page whose constructor only builds its XAML-defined layout.
 */
namespace LordaVel.Infrastructure.Base.Pages.MasterSlotAdd;

public partial class MasterSlotAddPage : BaseContentPage
{
	public MasterSlotAddPage()
	{
		InitializeComponent();
	}
}
