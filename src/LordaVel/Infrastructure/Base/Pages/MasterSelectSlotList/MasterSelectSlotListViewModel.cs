/*
 * Shows the time slots of one day and steps between days, reloading the list whenever SelectedDate
 * changes. It works in two modes chosen by navigation parameters. With a non-empty BookingCartId,
 * picking a slot moves that existing booking and returns. Otherwise, the contact, services and
 * totals from the service selection page are forwarded to the appointment confirmation page,
 * together with the chosen slot or just the date.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using Beauty;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterSelectSlotList;

public class MasterSelectSlotListViewModel : RefreshingCollectionViewModel<TimeSlotViewModel>
{
    private Guid _contactId;
    /// <summary>
    /// Guid.Empty means no booking is being moved; OnSelectItemCommand branches on it.
    /// </summary>
    private Guid _bookingCartId;
    /// <summary>
    /// Carried through from navigation and forwarded unchanged to the confirmation page.
    /// </summary>
    private Guid?[] _serviceIds = [];
    private string _serviceName = string.Empty;
    private TimeSpan _totalTime = TimeSpan.Zero;
    private string _totalPrice = string.Empty;
    private string _contactName = string.Empty;

    public DateTime SelectedDate
    {
        get ;
        set
        {
            // StartLoadData is passed as the change callback, so each day change reloads the
            // slots. SelectedDay is refreshed only when SetProperty reports a change. "ddd" gives
            // the abbreviated day name in the current culture, e.g. "Mon" under English.
            if (SetProperty(ref field, value, StartLoadData))
            {
                SelectedDay = field.ToString("ddd");
            }
        }
    }

    public string SelectedDay
    {
        get ;
        set => SetProperty(ref field, value);
    } = string.Empty;

    public ICommand PreviousDayCommand { get; }
    public ICommand NextDayCommand { get; }
    public ICommand CreateNewSlotCommand { get; }        

    public MasterSelectSlotListViewModel()
    {
        // Stepping a day assigns through the SelectedDate setter, so the day label and the reload
        // follow.
        PreviousDayCommand = new Command(() => SelectedDate = SelectedDate.AddDays(-1));
        NextDayCommand = new Command(() => SelectedDate = SelectedDate.AddDays(1));
        CreateNewSlotCommand = new Command(GoToCreateNewSlot);
        // DateTime.Now differs from the default DateTime, so this goes through the change path. It
        // runs in the constructor, before OnSetNavigationParams has filled any of the fields.
        SelectedDate = DateTime.Now;
    }
    
    /// <summary>
    /// Sends the same data as a slot pick, but without SlotId and StartTime, so the confirmation
    /// page gets only the date.
    /// </summary>
    private async void GoToCreateNewSlot()
    {
        await NavigationService.Instance.NavigateTo("MasterAppointmentConfirmationPage", new Dictionary<string, object>
        {
            ["ContactId"] = _contactId,
            ["ContactName"] = _contactName,
            ["ServiceName"] = _serviceName,
            ["ServiceIds"] = _serviceIds,
            ["TotalTime"] = _totalTime,
            ["TotalPrice"] = _totalPrice,
            ["StartDate"] = SelectedDate
        });            
    }

    protected override async Task CollectionLoadData()
    {
        try
        {
            // SelectedDate is sent as is, so when it came from DateTime.Now it still carries the
            // current time of day.
            var response = await CallApiPost<Mobile_Slot_List_Result[]>("/api/slot/list/4/master", new Mobile_Slot_List_Model { Date = SelectedDate });
            Helper.UpdateCollection<Mobile_Slot_List_Result, TimeSlotViewModel>(response.Data, Collection, (timeSlot, slot) =>
            {
                // Missing values fall back as follows: no id becomes Guid.Empty, no start or end
                // becomes the current time, no booking flag means not booked, and no active flag
                // means active.
                timeSlot.SlotId = slot.SlotId ?? Guid.Empty;
                timeSlot.StartTime = slot.DateStart ?? DateTime.Now;
                timeSlot.EndTime = slot.DateEnd ?? DateTime.Now;
                timeSlot.IsBooked = slot.IsBooking ?? false; 
                timeSlot.IsActive = slot.Active ?? true;
                timeSlot.ClientName = slot.UserName;
            });
        }
        catch (Exception e)
        {
            await WrapException(e);
        }
    }
    
    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _bookingCartId = ReadParam<Guid>("BookingCartId");
        _contactId = ReadParam<Guid>("ContactId");
        _contactName = ReadParam<string>("ContactName");
        _serviceName = ReadParam<string>("ServiceName");
        _serviceIds = ReadParam<Guid?[]>("ServiceIds");
        _totalTime = ReadParam<TimeSpan>("TotalTime");
        _totalPrice = ReadParam<string>("TotalPrice");
    }
    
    protected override async void OnSelectItemCommand(TimeSlotViewModel slot)
    {
        // A non-empty BookingCartId switches to moving that booking; the return keeps the
        // confirmation navigation from also running.
        if (_bookingCartId != Guid.Empty)
        {
            await MoveBooking(slot);
            return;
        }

        // StartTime is passed as a time of day only, next to StartDate. For example, a slot
        // starting at 14:30 passes 14:30:00.
        await NavigationService.Instance.NavigateTo("MasterAppointmentConfirmationPage", new Dictionary<string, object>
        {
            ["ContactId"] = _contactId,
            ["ContactName"] = _contactName,
            ["ServiceName"] = _serviceName,
            ["ServiceIds"] = _serviceIds,
            ["TotalTime"] = _totalTime,
            ["TotalPrice"] = _totalPrice,
            ["SlotId"] = slot.SlotId,
            ["StartDate"] = SelectedDate,
            ["StartTime"] = slot.StartTime.TimeOfDay
        });
    }

    private async Task MoveBooking(TimeSlotViewModel slot)
    {
        try
        {
            // The response is not inspected; the move counts as done whenever the call does not
            // throw.
            await CallApiPost<Mobile_BookingCart_Update_Result>("/api/bookingcart/update/4/master", new Mobile_BookingCart_Update_Model
            {
                BookingCartId = _bookingCartId,
                SlotId = slot.SlotId,
                DateStart = slot.StartTime
            });
            // Returns with forceReload: true, unlike the plain NavigateBack calls on the other
            // pages here.
            await NavigationService.Instance.NavigateBack(forceReload: true);
        }
        catch (Exception e)
        {
            await WrapException(e);
        }
    }
}
