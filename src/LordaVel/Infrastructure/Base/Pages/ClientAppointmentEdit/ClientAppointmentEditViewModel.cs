/*
 * Loads one booking cart from the server and shows its start time, total duration, total price and
 * services as ready-to-display text. OnSetNavigationParams stores the cart id, and LoadData later
 * sends it in the read request.
 */
namespace LordaVel.Infrastructure.Base.Pages.ClientAppointmentEdit;

/// <summary>
/// One row in the booking's service list. All three values are strings already formatted for
/// display.
/// </summary>
public class ServiceItemViewModel
{
    public string Name { get; set; }
    public string Duration { get; set; }
    public string Price { get; set; }
}

/// <summary>
/// The client's appointment that Home hands over (BookingCartId): its time, services and totals.
/// </summary>
public class ClientAppointmentEditViewModel : ViewModels.BaseViewModel
{
    private Guid _bookingCartId;

    public string FormatDateStart { get; private set => SetProperty(ref field, value); } = string.Empty;
    public string FormatServiceTotalTime { get; private set => SetProperty(ref field, value); } = string.Empty;
    public string FormatServiceTotalPrice { get; private set => SetProperty(ref field, value); } = string.Empty;
    public System.Collections.ObjectModel.ObservableCollection<ServiceItemViewModel> Services { get; } = [];

    protected override Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _bookingCartId = ReadParam<Guid>("BookingCartId");
        return Task.CompletedTask;
    }

    protected override async Task LoadData()
    {
        var response = await CallApiPost<Beauty.Mobile_BookingCart_Read_Result>("/api/bookingcart/read",
            new Beauty.Mobile_BookingCart_Read_Model { BookingCartId = _bookingCartId });
        // A null Data returns early, so the texts and list keep their previous contents. The
        // nullable fields below are read with .Value, which throws InvalidOperationException if
        // the server sends null.
        if (response.Data is not { } read) return;
        FormatDateStart = ViewModels.Helper.FormatDateTime(read.DateStart!.Value);
        FormatServiceTotalTime = ViewModels.Helper.FormatDuration(read.Duration!.Value);
        FormatServiceTotalPrice = ViewModels.Helper.FormatPrice(read.Price!.Value);
        // Each service from the server is written into an item of Services through this callback.
        // Its price and duration are formatted the same way as the totals.
        ViewModels.Helper.UpdateCollection(read.Services!, Services, (item, service) =>
        {
            item.Name = service.Name;
            item.Price = ViewModels.Helper.FormatPrice(service.Price!.Value);
            item.Duration = ViewModels.Helper.FormatDuration(service.Duration!.Value);
        });
    }
}
