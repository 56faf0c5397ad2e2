/*
 * Shows a booking handed over as navigation parameters and, on confirm, posts it to the server to
 * create a booking cart. OnSetNavigationParams stores the ids for the request and fills the
 * display strings. Confirm sends those ids, requires a BookingCartId in the reply and then goes
 * back a page. Any exception is passed to WrapException with an alert requested.
 */
using System.Windows.Input;
using Beauty;

namespace LordaVel.Infrastructure.Base.Pages.ClientAppointmentConfirmation;

/// <summary>
/// The client confirms what ClientSlotListPage hands over (the master, the services, the slot) and books it.
/// </summary>
public class ClientAppointmentConfirmationViewModel : ViewModels.BaseViewModel
{
    private Guid _masterId;
    private Guid _slotId;
    private Guid?[] _serviceIds = [];

    public string MasterName { get; private set => SetProperty(ref field, value); } = string.Empty;
    public string ServiceName { get; private set => SetProperty(ref field, value); } = string.Empty;
    public string AppointmentDate { get; private set => SetProperty(ref field, value); } = string.Empty;
    public string TotalDuration { get; private set => SetProperty(ref field, value); } = string.Empty;
    public string TotalPrice { get; private set => SetProperty(ref field, value); } = string.Empty;

    public ICommand ConfirmCommand { get; }

    public ClientAppointmentConfirmationViewModel()
    {
        ConfirmCommand = new Command(Confirm);
    }

    protected override Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _masterId = ReadParam<Guid>("MasterId");
        _slotId = ReadParam<Guid>("SlotId");
        // A null result becomes an empty array, so the request's ServiceIds is never null.
        _serviceIds = ReadParam<Guid?[]>("ServiceIds") ?? [];
        MasterName = ReadParam<string>("MasterName") ?? string.Empty;
        ServiceName = ReadParam<string>("ServiceName") ?? string.Empty;
        AppointmentDate = ViewModels.Helper.FormatDateTime(ReadParam<DateTime>("StartTime"));
        TotalDuration = ReadParam<string>("TotalDuration") ?? string.Empty;
        TotalPrice = ReadParam<string>("TotalPrice") ?? string.Empty;
        return Task.CompletedTask;
    }

    /// <summary>
    /// This is async void because Command takes an Action, and the catch keeps exceptions from
    /// escaping the command.
    /// </summary>
    private async void Confirm()
    {
        try
        {
            var response = await CallApiPost<Mobile_BookingCart_Create_Result>("/api/bookingcart/create/4/service",
                new Mobile_BookingCart_Create_Model { MasterId = _masterId, SlotId = _slotId, ServiceIds = _serviceIds });
            // A reply with no Data, or with a null BookingCartId, counts as failure and goes to
            // the catch, so the page is not left.
            if (response.Data is not { BookingCartId: not null })
                throw new Exception("Не удалось создать запись");
            await Navigation.NavigationService.Instance.NavigateBack();
        }
        catch (Exception ex)
        {
            await WrapException(ex, alert: true);
        }
    }
}
