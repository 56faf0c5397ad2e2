/*
 * Gathers the details for a booking and posts them to the booking cart API. Navigation parameters
 * supply the contact, slot, services, duration, price and start date. A Guid.Empty contact or slot
 * id calls for a new client or a start time instead. Each change to those inputs reruns
 * ValidateCanSave, which updates CanSave and the section flags. Confirming builds the request from
 * this state and pops three pages once a cart id comes back.
 */
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Infrastructure.Base.ViewModels;
using Beauty;
using Zenvevel.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LordaVel.Infrastructure.Base.Pages.MasterAppointmentConfirmation;

public partial class MasterAppointmentConfirmationViewModel : RefreshingViewModel
{
    private Guid?[] _serviceIds = [];
    private DateTime _startDate;
    
    /// <summary>
    /// Guid.Empty means a new client must be entered, while null or any other id counts as an
    /// existing one. SlotId follows the same rule, with a new start time standing in for a new
    /// slot.
    /// </summary>
    private Guid? ContactId { get => field; set => SetProperty(ref field, value, ValidateCanSave); }
    private Guid? SlotId { get => field; set => SetProperty(ref field, value, ValidateCanSave); }

    public TimeSpan? StartTime { get => field; set=> SetProperty(ref field, value, ValidateCanSave); }
    
    public bool HasClient { get => field; set => SetProperty(ref field, value); }
    public bool ShowNewClient { get => field; set => SetProperty(ref field, value); }
    public bool HasSlot { get => field; set => SetProperty(ref field, value); }
    public bool ShowNewSlot { get => field; set => SetProperty(ref field, value); }
    
    public string Alias
    {
        get => field;
        set
        {
            // Passes each space-separated word through ToUpperFirstChar and rejoins the words with
            // single spaces.
            var val = value.Split(' ').Select(v => v.ToUpperFirstChar() ?? string.Empty).Join(" ");
            SetProperty(ref field, val, ValidateCanSave);
        }
    } = string.Empty;

    public string PhoneNumber
    {
        get => field;
        set
        {
            // Every "+7" becomes "8", so "+79123456789" turns into "89123456789", the form
            // ValidateClient accepts. The result then goes through ClearWithOut, and a null result
            // is stored as empty.
            var val = value.Replace("+7", "8").ClearWithOut("+1234567890") ?? string.Empty;
            SetProperty(ref field, val, ValidateCanSave);
        }
    } = string.Empty;

    public bool CanSave { get; private set => SetProperty(ref field, value); }

    /// <summary>
    /// Passed as the callback to the SetProperty calls of ContactId, SlotId, StartTime, Alias and
    /// PhoneNumber.
    /// </summary>
    private void ValidateCanSave()
    {
        CanSave = 
            ValidateClient() 
            && ValidateSlot();
        // Each Has* flag is the complement of its ShowNew* flag, and a Guid.Empty id flips both.
        HasClient = !ContactId.HasValue || ContactId.GetValueOrDefault() != Guid.Empty;
        ShowNewClient = ContactId.HasValue && ContactId.GetValueOrDefault() == Guid.Empty;
        
        HasSlot = !SlotId.HasValue || SlotId.GetValueOrDefault() != Guid.Empty;
        ShowNewSlot = SlotId.HasValue && SlotId.GetValueOrDefault() == Guid.Empty;
    }

    /// <summary>
    /// Valid for an existing contact. A new client also passes with a non-blank alias and a phone
    /// that is blank or 11 characters starting with "89". For example, "89123456789" passes and
    /// "79123456789" fails.
    /// </summary>
    private bool ValidateClient()
    {
        return (!ContactId.HasValue || ContactId.GetValueOrDefault() != Guid.Empty)
               || (!string.IsNullOrWhiteSpace(Alias)
                   && (string.IsNullOrWhiteSpace(PhoneNumber)
                       || PhoneNumber is { Length: 11 } && PhoneNumber.StartsWith("89")));
    }

    private bool ValidateSlot()
    {
        // Valid for an existing slot, or for a new one once a start time is chosen.
        return (!SlotId.HasValue || SlotId.GetValueOrDefault() != Guid.Empty) || StartTime.HasValue;
    }
    
    // Команды для выбора пола
    public ICommand SelectMaleGenderCommand { get; }
    public ICommand SelectFemaleGenderCommand { get; }
    public Color MaleBackgroundColor { get => field; private set => SetProperty(ref field, value); } = Colors.Transparent;
    public Color MaleTextColor { get => field; private set => SetProperty(ref field, value); } = Colors.Transparent;
    public Color FemaleBackgroundColor { get => field; private set => SetProperty(ref field, value); } = Colors.Transparent;
    public Color FemaleTextColor { get => field; private set => SetProperty(ref field, value); } = Colors.Transparent;

    public string ContactName { get => field; set => SetProperty(ref field, value); } = string.Empty;
    public string ServiceName { get => field; set => SetProperty(ref field, value); } = string.Empty;
    public TimeSpan TotalTime
    {
        get => field;
        set
        {
            // FormatTotalTime is refreshed only when SetProperty reports a change.
            if (!SetProperty(ref field, value))
                return;
            FormatTotalTime = Helper.FormatDuration(value);
        }
    } = TimeSpan.Zero;
    public string FormatTotalTime { get => field; set => SetProperty(ref field, value); } =  string.Empty;
    public string TotalPrice { get => field; set => SetProperty(ref field, value); }  = string.Empty;
    
    public string? AppointmentDate => Helper.FormatDate(_startDate);
    public string? AppointmentTime => StartTime is {} start ? Helper.FormatTime(start) : default;

    // Свойство для отслеживания выбранного пола
    protected bool IsMale
    {
        get;
        set
        {
            SetProperty(ref field, value);
        
            // Colours are reassigned on every set. The chosen side gets Chocolate with white text;
            // the other gets a transparent background with TextPrimary, or black if that resource
            // is missing.
            if (field)
            {
                MaleBackgroundColor = Colors.Chocolate;
                MaleTextColor = Colors.White;
            
                FemaleBackgroundColor = Colors.Transparent;
                FemaleTextColor = Resource<Color>("TextPrimary", Colors.Black);
            }
            else
            {
                MaleBackgroundColor = Colors.Transparent;
                MaleTextColor = Resource<Color>("TextPrimary", Colors.Black);
            
                FemaleBackgroundColor = Colors.Chocolate;
                FemaleTextColor = Colors.White;
            }
        }
    }

    public ICommand ConfirmAppointmentCommand { get; }

    public MasterAppointmentConfirmationViewModel()
    {
        ConfirmAppointmentCommand = new Command(ConfirmAppointment);
        
        // Команды для пола
        SelectMaleGenderCommand = new Command(() => IsMale = true);
        SelectFemaleGenderCommand = new Command(() => IsMale = false);
        
        // Инициализация цветов
        IsMale = false; // По умолчанию выбрана женщина
        
        // Setting IsMale above has already initialised the gender colours, with female selected.
        HasClient = false;
        HasSlot = false;
        ShowNewClient = false;
        ShowNewSlot = false;
    }

    /// <summary>
    /// Validation reruns as each tracked value arrives. The literal keys "ServiceIds" and
    /// "StartDate" must match the sender's keys.
    /// </summary>
    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        ContactId = ReadParam<Guid>(nameof(ContactId));
        ContactName = ReadParam<string>(nameof(ContactName));
        ServiceName = ReadParam<string>(nameof(ServiceName));
        _serviceIds = ReadParam<Guid?[]>("ServiceIds");
        // Throws when TotalTime was not passed, because .Value is read on a null TimeSpan?.
        TotalTime = ReadParam<TimeSpan?>(nameof(TotalTime))!.Value;
        TotalPrice = ReadParam<string>(nameof(TotalPrice));
        SlotId = ReadParam<Guid>(nameof(SlotId));
        _startDate = ReadParam<DateTime>("StartDate");
        StartTime = ReadParam<TimeSpan?>(nameof(StartTime));
    }

    /// <summary>
    /// Declared async void because it is the Command's action, and every failure is routed to
    /// WrapException.
    /// </summary>
    private async void ConfirmAppointment()
    {
        try
        {
            const string url = "/api/bookingcart/create/4/master";
            // DateStart is the date of _startDate plus StartTime, or midnight when StartTime is
            // null. For example, a start date at 09:15 with StartTime 14:00 gives 14:00 on that
            // day.
            var model = new Mobile_BookingCart_Create_Model
            {
                UserId = ContactId,
                SlotId = SlotId,
                ServiceIds = _serviceIds,
                DateStart = _startDate.Date.Add(StartTime ?? TimeSpan.Zero),
                Alias = Alias,
                Male = IsMale,
                Phone = PhoneNumber.NullIfEmpty(),
                Duration = TotalTime
            };
            var response = await CallApiPost<Mobile_BookingCart_Create_Result>(url, model, true);
            // Success depends only on a returned BookingCartId, and its absence is thrown so it
            // takes the same error path as a failed call.
            if (response.Data is { BookingCartId: not null })
            {
                await NavigationService.Instance.NavigateBack(); // Возврат после завершения
                await NavigationService.Instance.NavigateBack(); // Возврат после завершения
                await NavigationService.Instance.NavigateBack(); // Возврат после завершения
            }
            else
                throw new Exception("Не удалось создать запись");
            
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
    }
}
