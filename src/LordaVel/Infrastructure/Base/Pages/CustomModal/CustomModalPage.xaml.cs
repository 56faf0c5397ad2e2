using LordaVel.Helpers;

namespace LordaVel.Infrastructure.Base.Pages.CustomModal;

public partial class CustomModalPage : BaseContentPage
{
    public CustomModalPage()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        if( BindingContext is CustomModalPageViewModel viewModel )
        {
        }
    }
}
