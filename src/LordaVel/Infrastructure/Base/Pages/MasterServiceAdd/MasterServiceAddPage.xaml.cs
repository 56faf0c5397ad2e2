/*
 * Code-behind for the service add page; it only loads the page's markup.
 */
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterServiceAdd;

public partial class MasterServiceAddPage : BaseContentPage
{
	public MasterServiceAddPage()
	{
		InitializeComponent();
	}
}
