namespace LordaVel.Infrastructure.Base.Pages.ClientAppointmentEdit;

public class ServiceItemViewModel
{
    public string Name { get; set; }
    public string Duration { get; set; }
    public string Price { get; set; }
}
