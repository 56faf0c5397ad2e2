/*
 * Code-behind for the service selection page; it only loads the page's markup.
 */
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterSelectServiceList;

public partial class MasterSelectServiceListPage : BaseContentPage
{
	public MasterSelectServiceListPage()
	{
		InitializeComponent();
	}
}
