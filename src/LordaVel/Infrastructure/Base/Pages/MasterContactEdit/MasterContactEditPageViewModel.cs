/*
 * Backs the screen where a master views and edits one contact. Navigation supplies a user id, then
 * LoadData fetches the contact and, after it, that contact's booking carts from the API. Commands
 * save changes, dial, text, send an invitation or open booking screens. Loading the contact stores
 * copies of Alias, BlackList and Comment, and CanSave compares the edited values with those
 * copies. Saving posts the user id with alias, blacklist flag and comment, then reloads so the
 * copies match the server again.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using Beauty;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;


namespace LordaVel.Infrastructure.Base.Pages.MasterContactEdit;

/// <summary>
/// One appointment row, filled by LoadAppointments from a booking-cart result, so AppointmentId
/// actually holds a BookingCartId.
/// </summary>
public class AppointmentModel
{
    public Guid AppointmentId { get; set; }
    public string ServiceName { get; set; } = string.Empty;
    public string FormattedTime { get; set; } = string.Empty;
    public string MasterName { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public TimeSpan Time { get; set; }
    public string FormattedDate { get; set; } = string.Empty;
}

public class MasterContactEditPageViewModel : BaseViewModel
{
    /// <summary>
    /// Starts as the navigation parameter and is overwritten by the id returned from LoadContact,
    /// which LoadAppointments then uses.
    /// </summary>
    private Guid _userId;
    /// <summary>
    /// The three _original fields hold the values from the last load and are the baseline for
    /// ValidateCanSave.
    /// </summary>
    private string _originalAlias = string.Empty;
    private string _originalComment = string.Empty;
    private bool   _originalBlackList;
    private string _phone = string.Empty;
    public ObservableCollection<AppointmentModel> Appointments { get; } = new ObservableCollection<AppointmentModel>();
    public string Phone { get => _phone; private set => SetProperty(ref _phone, value); }


    public bool BlackList
    {
        get;
        set => SetProperty(ref field, value, ValidateCanSave);
    }

    public string Alias
    {
        get;
        set => SetProperty(ref field, value, ValidateCanSave);
    } = string.Empty;
    public string Name
    {
        get;
        set => SetProperty(ref field, value);
    } = string.Empty;
    public string Surname
    {
        get;
        set => SetProperty(ref field, value);
    } = string.Empty;
    
    public string Comment
    {
        get;
        set => SetProperty(ref field, value, ValidateCanSave);
    } = string.Empty;

    public bool IsMale
    {
        get;
        set
        {
            // The icon only changes when SetProperty reports a change, so the default "👩" already
            // fits the default false and needs no setter call.
            if (!SetProperty(ref field, value)) return;
            GenderIcon = field ? "👨" : "👩";
        } 
    }

    public string GenderIcon { get; private set => SetProperty(ref field, value); } = "👩";

    public bool CanSave
    {
        get;
        set => SetProperty(ref field, value);
    }

    /// <summary>
    /// True when any of the three editable fields differs from its loaded copy; Name, Surname and
    /// IsMale play no part. Example: loaded Alias "Anna" edited to "Ann" gives true, and typing
    /// "Anna" again gives false.
    /// </summary>
    private void ValidateCanSave()
    {
        CanSave = ((_originalBlackList != BlackList || _originalAlias != Alias) || _originalComment != Comment);
    }


    public MasterContactEditPageViewModel()
    {
        // These Command wrappers run async void methods fire-and-forget. SaveContact, CallPhone,
        // SendSms and SendInvitation catch their own exceptions.
        SaveContactCommand = new Command(SaveContact);
        CallPhoneCommand = new Command(CallPhone);
        SendSmsCommand = new Command(SendSms);
        SendInvitationCommand = new Command(SendInvitation);
        CreateAppointmentCommand = new Command(CreateAppointment);
        NavigateToAppointmentEditCommand = new Command<AppointmentModel>(ExecuteNavigateToAppointmentEdit);
    }

    private async void ExecuteNavigateToAppointmentEdit(AppointmentModel appointment)
    {
        // The key is BookingCartId because AppointmentId was filled from read.BookingCartId.
        await NavigationService.Instance.NavigateTo("MasterAppointmentEditPage", new Dictionary<string, object>
        {
            { "BookingCartId", appointment.AppointmentId }
        });
    }
    protected override async Task LoadData()
    {
        // LoadContact must finish first because it sets _userId, which the appointment request
        // sends. Both loaders catch their own exceptions, so IsRefreshing is still reset.
        IsRefreshing = true;
        await LoadContact();
        await LoadAppointments();
        // Run once more after loading because the setters inside LoadContact fire the validation
        // while some copies are still stale. For example, Alias is set before _originalComment is
        // updated.
        ValidateCanSave();
        IsRefreshing = false;
    }

    private async Task LoadContact()
    {
        try
        {
            ApiResponse<Mobile_Contact_Read4Master_Result> response = await CallApiPost<Mobile_Contact_Read4Master_Result>("/api/contact/read/4/master",
                new Mobile_Contact_Read4Master_Model()
                {
                    UserId  = _userId
                },
                true);

            // A null Data throws inside the try and lands in the same catch, so the displayed
            // fields keep their previous values. A null UserId, BlackList, Male or HasApp makes
            // .Value throw and is handled the same way.
            if (response.Data is not null)
            {
                // Each copy is stored before its bound property is set, so that property's
                // validation sees matching values.
                _userId          = response.Data.UserId!.Value;
                _originalAlias     = response.Data.Alias;
                Alias        = _originalAlias;
                _originalBlackList = response.Data.BlackList!.Value;
                BlackList    = _originalBlackList;
                Phone        = response.Data.Phone;
                Name         = response.Data.Name;
                Surname      = response.Data.Surname;
                IsMale       = response.Data.Male!.Value;
                HasAppInfo   = response.Data.HasApp!.Value ? "Зарегистрирован" : "Не зарегистрирован";
                _originalComment = response.Data.Comment;
                Comment      = _originalComment;
            }
            else
            {
                throw new Exception("Не удалось загрузить контакт.");
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
    }

    public string HasAppInfo { get; set => SetProperty(ref field, value); } = string.Empty;
    private async Task LoadAppointments()
    {
        try
        {
            ApiResponse<Mobile_BookingCart_List_Result[]> response = await CallApiPost<Mobile_BookingCart_List_Result[]>("/api/bookingcart/list/4/master",
                new Mobile_BookingCart_List_Model()
                {
                    UserId = _userId
                },
                true);
            // The lambda fills one AppointmentModel from one result. For a start at 14:30, Date is
            // that day at midnight and Time is 14:30:00, while FormattedDate and FormattedTime
            // come from Helper.
            Helper.UpdateCollection(response.Data, Appointments, (item, read) =>
            {
                DateTime dateTime            = read.DateStart!.Value;
                item.AppointmentId = read.BookingCartId!.Value;
                item.ServiceName   = read.ServiceName;
                item.Date          = dateTime.Date;
                item.Time          = dateTime.TimeOfDay;
                item.FormattedDate = Helper.FormatDate(dateTime);
                item.FormattedTime = Helper.FormatTime(dateTime);
                item.MasterName    = read.UserName;
                // The first status label is used when IsMaster is true, the second otherwise.
                item.Status        = read.IsMaster!.Value ? "Подтверждено" : "Запланировано";
            });
        }
        catch (Exception ex)
        {
            await WrapException(ex, false);
        }
    }

    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        // The "UserId" key matches the parameter sent by the contact list when an item is
        // selected.
        _userId  = ReadParam<Guid>("UserId");
    }
    // Команды
    public ICommand SaveContactCommand { get; }
    public ICommand CallPhoneCommand { get; }
    public ICommand SendSmsCommand { get; }
    public ICommand SendInvitationCommand { get; }

    public ICommand CreateAppointmentCommand { get; }
    public ICommand NavigateToAppointmentEditCommand { get; }
    private async void SaveContact()
    {
        try
        {
            // Only alias, blacklist flag and comment are sent with the id, so edits to other
            // fields are not saved.
            ApiResponse<Mobile_Contact_Update4Master_Result> response = await CallApiPost<Mobile_Contact_Update4Master_Result>("/api/contact/update/4/master",
                new Mobile_Contact_Update4Master_Model()
                {
                    UserId             = _userId,
                    Alias         = Alias,
                    BlackList = BlackList,
                    Comment  = Comment
                },
                true);

            // A result with a non-null Id counts as success. The reload then refreshes the copies,
            // so CanSave returns to false.
            if (response.Data?.Id is not null)
            {
                StartLoadData();
            }
            else
            {
                throw new Exception("Не удалось обновить контакт.");
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
    }
    

    private async void CallPhone()
    {
        try
        {
            if (PhoneDialer.Default.IsSupported)
            {
                // The dialer is opened on the main thread. Its own failures are shown as an alert
                // inside the lambda, and the outer catch handles the rest.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        PhoneDialer.Default.Open(_phone);
                    }
                    catch (Exception dialerEx)
                    {
                        await ShowAlertOk("Ошибка", $"Не удалось открыть приложение телефона: {dialerEx.Message}");
                    }
                });
            }
            else
            {
                await ShowAlertOk("Ошибка", "Звонки не поддерживаются на этом устройстве");
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex, false);
        }
    }


    private async void SendSms()
    {
        try
        {
            if (Sms.Default.IsComposeSupported)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        // The constructor takes the message prefix as the body and _phone as the
                        // single recipient.
                        SmsMessage message = new SmsMessage("Иная реальность: ", _phone);

                        await Sms.Default.ComposeAsync(message);
                    }
                    catch (Exception smsEx)
                    {
                        await ShowAlertOk("Ошибка", $"Не удалось открыть приложение сообщений: {smsEx.Message}");
                    }
                });
            }
            else
            {
                await ShowAlertOk("Ошибка", "Отправка SMS не поддерживается на этом устройстве");
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex, false);
        }
    }

    private async void SendInvitation()
    {
        try
        {
            if (Sms.Default.IsComposeSupported)
            {
                // The link is a plain concatenation of the two Config values, so any separator
                // between them must already be part of those values.
                string downloadUrl = Config.CurrentBaseUrl + Config.AppUpdateEndpoint;
                string messageText = $"Приглашаем вас установить наше приложение! Скачайте по ссылке: {downloadUrl}";

                SmsMessage message = new SmsMessage
                {
                    Body = messageText,
                    Recipients = new List<string> { _phone }
                };

                await Sms.Default.ComposeAsync(message);
            }
            else
            {
                await ShowAlertOk("Ошибка", "Отправка SMS не поддерживается на этом устройстве");
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex, false);
        }
    }

    private async void CreateAppointment()
    {
        // ContactName takes the current Alias, including an edit that has not been saved.
        await NavigationService.Instance.NavigateTo("MasterSelectServiceListPage", new Dictionary<string, object>
        {
            { "ContactId", _userId },
            { "ContactName", Alias }
        });
    }
}
