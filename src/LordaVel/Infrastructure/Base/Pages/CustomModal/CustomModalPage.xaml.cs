/*
 * Code-behind for the custom modal page; it only loads its XAML.
 */
using LordaVel.Helpers;

namespace LordaVel.Infrastructure.Base.Pages.CustomModal;

public partial class CustomModalPage : BaseContentPage
{
    public CustomModalPage()
    {
        InitializeComponent();
    }
}
