namespace LordaVel.Infrastructure.Base.Pages.ClientAppointmentConfirmation;

/// <summary>
/// Подтверждение записи клиента на выбранный слот мастера
/// </summary>
public partial class ClientAppointmentConfirmationPage : BaseContentPage
{
    /// <summary>
    /// The view model is found by name in BaseContentPage.
    /// </summary>
    public ClientAppointmentConfirmationPage()
    {
        InitializeComponent();
    }
}
