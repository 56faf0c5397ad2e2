/*
 * Backs the master's appointment edit screen: it reads a booking cart by id and shows its client,
 * start time, services and totals. The master can shift the start in 5-minute steps, save, cancel
 * the booking or pick another slot. The cart id arrives through navigation parameters before
 * LoadData uses it. LoadData also stores the neighbouring slots and the original start, and
 * AdjustTime keeps every shift between bounds taken from them. Save and cancel post to the same
 * update endpoint and navigate back with a reload on success.
 */
using Beauty;
using Microsoft.Maui.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;

// ReSharper disable once CheckNamespace
namespace LordaVel.Infrastructure.Base.Pages.MasterAppointmentEdit;

/// <summary>
/// Display row for one service; all three values are formatted strings filled in by LoadData.
/// </summary>
public class ServiceItemViewModel
{
    public string Name {get; set;}
    public string Duration {get; set;}
    public string Price {get; set;}
}

public class MasterAppointmentEditViewModel : BaseViewModel
{
    public string ClientName
    {
        get => _clientName;
        set => SetProperty(ref _clientName, value);
    }
    
    public string FormatDateStart
    {
        get => _formatDateStart;
        set => SetProperty(ref _formatDateStart, value);
    }
    
    /// <summary>
    /// Raises no change notification of its own; instead it refreshes FormatDateStart and sets
    /// CanSave, which is true only while the start differs from the loaded one, so stepping back to
    /// the original time disables saving again.
    /// </summary>
    public DateTime DateStart
    {
        get => _dateStart;
        set
        {
            if (_dateStart == value)
                return;
                
            _dateStart = value;
            FormatDateStart = Helper.FormatDateTime(_dateStart);
            CanSave = _originalDateStart != _dateStart;
        }
    }

    public string FormatTimeDelta
    {
        get => _formatTimeDelta;
        set => SetProperty(ref _formatTimeDelta, value);
    }
    
    public string FormatServiceTotalTime 
    {
        get => _formatServiceTotalTime;
        set => SetProperty(ref _formatServiceTotalTime, value);
    }
    
    public string FormatServiceTotalPrice 
    {
        get => _formatServiceTotalPrice;
        set => SetProperty(ref _formatServiceTotalPrice, value);
    }
    
    public ObservableCollection<ServiceItemViewModel> Services { get; } = [];

    public ICommand DecreaseTime5MinCommand { get; }
    public ICommand IncreaseTime5MinCommand { get; }
    public ICommand ChooseDifferentSlotCommand { get; }
    public ICommand SaveChangesCommand { get; }
    public ICommand CancelAppointmentCommand { get; }
    
    /// <summary>
    /// The SetProperty callback makes the bound command re-query its can-execute predicate, which
    /// reads this flag; the cast relies on the constructor building the command as a Command.
    /// </summary>
    public bool CanDecreaseTime
    {
        get => _canDecreaseTime;
        private set => SetProperty(ref _canDecreaseTime, value, ((Command)DecreaseTime5MinCommand).ChangeCanExecute);
    }
    
    public bool CanIncreaseTime
    {
        get => _canIncreaseTime;
        set => SetProperty(ref _canIncreaseTime, value, ((Command)IncreaseTime5MinCommand).ChangeCanExecute);
    }

    public bool CanSave
    {
        get => _canSave;
        set => SetProperty(ref _canSave, value);
    }
    
    private string _clientName = string.Empty;
    private string _formatDateStart = string.Empty;
    private string _formatTimeDelta = string.Empty;
    private string _formatServiceTotalTime = string.Empty;
    private string _formatServiceTotalPrice = string.Empty;
    private bool _canDecreaseTime = true;
    private bool _canIncreaseTime = true;
    private bool _canSave = false;
    
    private Guid _clientId;
    private Guid _bookingCartId;
    /// <summary>
    /// Start time as loaded, used for CanSave, the shown delta, the fallback bounds and the value
    /// sent on cancellation.
    /// </summary>
    private DateTime _originalDateStart;
    private DateTime _dateStart;
    /// <summary>
    /// Total appointment length, used to keep a shifted start from overlapping the next booking.
    /// </summary>
    private TimeSpan _duration;
    /// <summary>
    /// Neighbouring bookings from the read response; either may be null, and AdjustTime then falls
    /// back to a bound one duration away from the original start.
    /// </summary>
    private Mobile_BookingCart_Read_PrevSlot_Result  _prevSlot;
    private Mobile_BookingCart_Read_NextSlot_Result  _nextSlot;
    
    public MasterAppointmentEditViewModel()
    {
        // Each time command passes its step to AdjustTime and is enabled by the matching flag,
        // which AdjustTime updates at the bounds.
        DecreaseTime5MinCommand = new Command(async () => await AdjustTime(-5), () => CanDecreaseTime);
        IncreaseTime5MinCommand = new Command(async () => await AdjustTime(5), () => CanIncreaseTime);
        ChooseDifferentSlotCommand = new Command(ChooseDifferentSlot);
        SaveChangesCommand = new Command(SaveChanges);
        CancelAppointmentCommand = new Command(CancelAppointment);
    }

    /// <summary>
    /// Only records the cart id; LoadData sends the request that uses it.
    /// </summary>
    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _bookingCartId = ReadParam<Guid>("BookingCartId");
    }

    protected override async Task LoadData()
    {
        try
        {
            IsRefreshing = true;
            
            var response = await CallApiPost<Mobile_BookingCart_Read_Result>(
                "/api/bookingcart/read",
                new Mobile_BookingCart_Read_Model
                {
                    BookingCartId = _bookingCartId
                });
            
            StartBatchUpdate();
            
            // Required fields are read with !.Value, so a null one throws
            // InvalidOperationException, which the catch hands to WrapException.
            if (response.Data is not null)
            {
                _clientId = response.Data.ClientId!.Value;
                ClientName = response.Data.ClientName;
                _originalDateStart = response.Data.DateStart!.Value;
                // _originalDateStart is assigned first so the setter's CanSave comparison uses the
                // freshly loaded value.
                DateStart = _originalDateStart;
                
                _duration = response.Data.Duration!.Value;
                
                FormatServiceTotalTime = Helper.FormatDuration(_duration);
                FormatServiceTotalPrice = Helper.FormatPrice(response.Data.Price!.Value);
                
                // Syncs the bound collection with the response's services, writing each item's
                // name and formatted price and duration through the callback.
                Helper.UpdateCollection(response.Data.Services!, Services, (item, read) =>
                {
                    item.Name = read.Name;
                    item.Price = Helper.FormatPrice(read.Price!.Value);
                    item.Duration = Helper.FormatDuration(read.Duration!.Value);
                });
                
                _prevSlot = response.Data.PrevSlot;  
                _nextSlot = response.Data.NextSlot;  
                // Both step buttons are re-enabled and the delta cleared, because the start is
                // back at its loaded value.
                CanDecreaseTime = CanIncreaseTime = true;
                FormatTimeDelta = string.Empty;
            }
            else
            {
                // Without cart data, placeholder texts are shown and stepping and saving are
                // turned off.
                ClientName = "Клиент";
                FormatDateStart = "Дата не указана";
                CanIncreaseTime = false;
                CanDecreaseTime = false;
                CanSave = false;
                FormatServiceTotalTime = "0 ч 0 мин";
                FormatServiceTotalPrice = "0 ₽"; 
            }
        }
        catch (Exception e)
        {
            await WrapException(e, false);
        }
        finally
        {
            // Runs even when the request fails, so the refresh indicator is cleared in every case.
            EndBatchUpdate();
            IsRefreshing = false;
        }
    }

    private async Task AdjustTime(int minutes)
    {
        try
        {
            StartBatchUpdate();
                
            // The step is applied first and clamped afterwards.
            var newDate = DateStart.AddMinutes(minutes);
            
            // Earliest allowed start: the end of the previous booking, or one duration before the
            // original start when there is none.
            var prevDateEnd = _prevSlot?.DateEnd != null ? _prevSlot.DateEnd.Value : _originalDateStart.Subtract(_duration);
            // Latest allowed start: the next booking's start minus this duration, so the
            // appointment ends by the time that booking begins; without one, a duration after the
            // original start. Example: 60 minutes and a next booking at 11:30 give 10:30, and a +5
            // step from 10:30 yields 10:35, clamped back to 10:30.
            var nextDateStart = _nextSlot?.DateStart != null ? _nextSlot.DateStart.Value.Subtract(_duration) : _originalDateStart.Add(_duration);
            
            if (newDate < prevDateEnd)
            {
                newDate = prevDateEnd;
                CanDecreaseTime = false;
            }
            else if (newDate > nextDateStart)
            {
                newDate = nextDateStart;
                CanIncreaseTime = false;
            }
                
            DateStart = newDate;
            // Both flags are recomputed from the final start, so a button is off exactly when the
            // start sits on its bound; at 10:30 above, increasing is off while decreasing stays
            // on.
            CanIncreaseTime = newDate < nextDateStart;
            CanDecreaseTime = newDate > prevDateEnd;
                
            // Shift from the loaded start, e.g. 10:00 moved to 10:15 gives 15 minutes; a zero
            // shift shows nothing.
            var delta = DateStart-_originalDateStart;
            FormatTimeDelta = delta.TotalMinutes == 0 ? string.Empty : Helper.FormatDuration(delta);
        }
        catch(Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            EndBatchUpdate();
        }
    }

    private async void ChooseDifferentSlot()
    {
        // Hands the same cart id to the slot list page, where another slot can be chosen.
        await NavigationService.Instance.NavigateTo(
            "MasterSelectSlotListPage",
            new Dictionary<string, object>()
            {
                { "BookingCartId", _bookingCartId },
            });
    }

    private async void SaveChanges()
    {
        try
        {
            IsLoading = true;
            
            // Saving keeps the booking active and sends the shifted start; a non-null Id in the
            // result counts as success.
            var updateResponse = await CallApiPost<Mobile_BookingCart_Update_Result>(
                "/api/bookingcart/update/4/master",
                new Mobile_BookingCart_Update_Model
                {
                    Active = true,
                    BookingCartId = _bookingCartId,
                    DateStart = DateStart
                });
            
            var updateResult = updateResponse.Data;
            if (updateResult is { Id: not null })
            {
                // Goes back with forceReload set so the previous page is told to reload.
                await NavigationService.Instance.NavigateBack(forceReload: true);
            }
            else
            {
                await ShowAlertOk("Ошибка", "Не удалось обновить запись. Пожалуйста, попробуйте еще раз.");
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async void CancelAppointment()
    {
        try
        {
            // Nothing is sent unless the user confirms.
            var confirm = await ShowAlertYesNo("Отмена записи", "Вы уверены, что хотите отменить запись?");
            if (!confirm) 
                return;
            
            IsLoading = true;
            
            // Cancellation uses the same endpoint with Active false and the loaded start, so an
            // unsaved time shift is dropped rather than stored.
            var updateResponse = await CallApiPost<Mobile_BookingCart_Update_Result>(
                "/api/bookingcart/update/4/master",
                new Mobile_BookingCart_Update_Model
                {
                    Active = false,
                    BookingCartId = _bookingCartId,
                    DateStart = _originalDateStart
                });
            
            var updateResult = updateResponse.Data;
            if (updateResult is { Id: not null })
            {
                await NavigationService.Instance.NavigateBack(forceReload: true);
            }
            else
            {
                // Unlike SaveChanges, a missing Id is thrown here so WrapException reports it.
                throw new Exception("Не удалось обновить запись.");
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }
}
