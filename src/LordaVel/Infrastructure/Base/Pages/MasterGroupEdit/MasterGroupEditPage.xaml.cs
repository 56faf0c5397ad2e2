/*
 * Code-behind for the group edit page; it only loads the page's markup.
 */
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterGroupEdit;

public partial class MasterGroupEditPage : BaseContentPage
{
	public MasterGroupEditPage()
	{
		InitializeComponent();
	}
}
