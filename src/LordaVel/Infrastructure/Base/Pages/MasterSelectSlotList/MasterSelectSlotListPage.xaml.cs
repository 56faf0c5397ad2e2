/*
 * Code-behind for the slot selection page; it only loads the page's markup.
 */
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterSelectSlotList;

public partial class MasterSelectSlotListPage : BaseContentPage
{
	public MasterSelectSlotListPage()
	{
		InitializeComponent();
	}
}
