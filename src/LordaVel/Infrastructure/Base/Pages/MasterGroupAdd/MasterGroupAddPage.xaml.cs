/*
 * Code-behind for the group-adding page, which only loads its XAML layout.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace LordaVel.Infrastructure.Base.Pages.MasterGroupAdd;

public partial class MasterGroupAddPage : BaseContentPage
{
    public MasterGroupAddPage()
    {
        InitializeComponent();
    }
}
