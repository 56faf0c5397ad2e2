namespace LordaVel.Infrastructure.Base.Pages.MasterAppointmentConfirmation;

public partial class MasterAppointmentConfirmationPage
{
	public MasterAppointmentConfirmationPage()
    {
    }
}
