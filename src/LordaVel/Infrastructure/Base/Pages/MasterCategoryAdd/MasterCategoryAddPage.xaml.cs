/*
 * Code-behind for the add-category page; its constructor only loads the XAML layout.
 */
using Microsoft.Maui.Controls;

// ReSharper disable once CheckNamespace
namespace LordaVel.Infrastructure.Base.Pages.MasterCategoryAdd;

public partial class MasterCategoryAddPage : BaseContentPage
{
    public MasterCategoryAddPage()
    {
        InitializeComponent();
    }
}
