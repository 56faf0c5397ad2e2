/*
 * Code-behind that only loads the XAML layout for this page.
 */
namespace LordaVel.Infrastructure.Base.Pages.MasterAppointmentConfirmation;

public partial class MasterAppointmentConfirmationPage : BaseContentPage
{
	public MasterAppointmentConfirmationPage()
    {
        InitializeComponent();
    }
}
