/*
 * Code-behind for the group list page; it only loads the page's markup.
 */
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterGroupList;

public partial class MasterGroupListPage : BaseContentPage
{
	public MasterGroupListPage()
	{
		InitializeComponent();
	}
}
