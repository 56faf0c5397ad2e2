/*
 * Lists contacts from /api/contact/list/4/coming so the master can select some and invite them.
 * Invitations go either as one /api/sms/send/invitations call or one by one through the device's
 * SMS composer. A "select all" checkbox and the per-contact checkboxes are kept in step through
 * SelectAll, IsIndeterminate and two flags. ToggleSelectAll pushes one value to every contact,
 * while UpdateSelectAllState recomputes the checkbox from the contacts. The flags make each path
 * ignore the other while it runs. Both send paths return to the previous page only after every
 * step succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using Beauty;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterContactComing;

/// <summary>
/// 
///     
///  Отправка сообщений новым клиентам вне базы
///  Назначение страницы:
///  1. Отправить приглашение выбранным контактам
///  2. дать возможность отправлять сообщения через встроенный сервис
///  3. Включить массовый режим (список контактов готов к отправке)
/// 
///  
/// </summary>
public class MasterContactComingPageViewModel : BaseViewModel
{
    /// <summary>
    /// Backing value for the checkbox. In the indeterminate state it keeps whatever value it had
    /// before.
    /// </summary>
    private bool _selectAll = false;
    private bool _isIndeterminate = false;

    public System.Windows.Input.ICommand SendViaServiceCommand { get; }
    public System.Windows.Input.ICommand SendViaSmsManagerCommand { get; }
    public System.Windows.Input.ICommand SelectAllCommand { get; }
    public System.Windows.Input.ICommand ContactCheckedChangedCommand { get; }
    public System.Collections.ObjectModel.ObservableCollection<LordaVel.Models.ContactModel> Contacts { get; } = new();

    public MasterContactComingPageViewModel()
    {
        SendViaServiceCommand = new Command(async () => await SendViaService());
        SendViaSmsManagerCommand = new Command(async () => await SendViaSmsManager());
        SelectAllCommand = new Command<bool>(async (newValue) => await ToggleSelectAll(newValue));
        // The contact argument is ignored, and every change triggers a full recount.
        ContactCheckedChangedCommand = new Command<ContactModel>((contact) => UpdateSelectAllState());
    }

    public bool SelectAll
    {
        get => _selectAll;
        set
        {
            // Only an actual change acts. When the value comes from a contact update, the flag
            // stops it from pushing back onto all contacts.
            if (SetProperty(ref _selectAll, value))
            {
                if (!_isUpdatingFromContact)
                {
                    // ToggleSelectAll contains no await, so it finishes before this setter
                    // returns.
                    ToggleSelectAll(value);
                }
            }
        }
    }

    public bool IsIndeterminate
    {
        get => _isIndeterminate;
        set => SetProperty(ref _isIndeterminate, value);
    }

    private bool _isTogglingSelectAll = false;
    /// <summary>
    /// Set during ToggleSelectAll, which makes both the SelectAll setter and UpdateSelectAllState
    /// skip their side effects.
    /// </summary>
    private bool _isUpdatingFromContact = false; // Флаг для предотвращения циклических вызовов

    protected override async Task LoadData()
    {
        try
        {
            IsRefreshing = true;

            var response = await CallApiPost<Mobile_Contact_List4Coming_Result[]>("/api/contact/list/4/coming");

            // Each mapped contact gets defaults for null fields and starts unselected. SelectAll
            // and IsIndeterminate are not touched here.
            Helper.UpdateCollection(response.Data, Contacts, (model, result) =>
            {
                model.UserId = result.UserId ?? System.Guid.Empty;
                model.Phone = result.Phone ?? string.Empty;
                model.Name = result.Name ?? string.Empty;
                model.Surname = result.Surname ?? string.Empty;
                model.Male = result.Male ?? false;
                model.TimeZone = result.TimeZone ?? System.TimeSpan.Zero;
                model.Alias = result.Alias ?? string.Empty;
                model.BlackList = result.BlackList ?? false;
                model.IsSelected = false; // По умолчанию все контакты не выбраны

                // Устанавливаем отношения
                model.ParentViewModel = this;
            });

        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    public bool IsTogglingSelectAll => _isTogglingSelectAll;

    private async Task ToggleSelectAll(bool newValue)
    {
        // Предотвращаем рекурсию
        if (_isTogglingSelectAll) return;

        try
        {
            _isTogglingSelectAll = true;
            _isUpdatingFromContact = true;

            foreach (var contact in Contacts)
                {
                contact.IsSelected = newValue;
                }

            // Runs with both flags set, so the setter only stores the value and does not toggle
            // again.
            SelectAll = newValue;
            IsIndeterminate = false;

            // Принудительно обновляем UI
            OnPropertyChanged(nameof(SelectAll));
            OnPropertyChanged(nameof(IsIndeterminate));
        }
        finally
        {
            // Both flags are cleared in finally, so an exception inside the loop cannot leave
            // later updates blocked.
            _isTogglingSelectAll = false;
            _isUpdatingFromContact = false;
        }
    }

    public void UpdateSelectAllState()
    {
        // Предотвращаем циклические вызовы
        if (_isUpdatingFromContact || _isTogglingSelectAll) return;

        var selectedCount = Contacts.Count(c => c.IsSelected);

        // An empty list also lands here, because zero selected is tested before comparing with
        // Contacts.Count.
        if (selectedCount == 0)
        {
            SelectAll = false;
            IsIndeterminate = false;
        }
        else if (selectedCount == Contacts.Count)
        {
            // With both flags clear, a change here also runs ToggleSelectAll(true). That only
            // reapplies true to contacts that are already all selected, and the same holds for
            // false in the branch above.
            SelectAll = true;
            IsIndeterminate = false;
        }
        else
        {
            // Example: 3 of 5 selected gives IsIndeterminate true, while SelectAll keeps its last
            // value.
            IsIndeterminate = true;
            // Не меняем SelectAll в состоянии indeterminate
        }

        // Принудительно обновляем UI
        OnPropertyChanged(nameof(SelectAll));
        OnPropertyChanged(nameof(IsIndeterminate));
    }
    private async Task SendViaService()
    {
        var selectedContacts = Contacts.Where(c => c.IsSelected).ToList();

        // With nothing selected, the method alerts and returns before IsLoading is set.
        if (selectedContacts.Count == 0)
        {
            await ShowAlertOk("Нет выбранных контактов", "Пожалуйста, выберите хотя бы один контакт для приглашения");
            return;
        }

        try
        {
            IsLoading = true;

            // Собираем номера телефонов выбранных контактов
            var phoneNumbers = selectedContacts.Select(c => c.Phone).ToArray();

            // Отправляем приглашения через API сервиса
            var response = await CallApiPost<object>("/api/sms/send/invitations", new { PhoneNumbers = phoneNumbers });
            // A null Data is treated as failure. The message shown is the text of the first error
            // result, or a fixed message if there is none.
            if (response.Data == null)
            {
                await ShowAlertOk("Ошибка", response.Results.FirstOrDefault(r => r.IsError)?.Text ?? "Не удалось отправить приглашения");
                return;
            }

            // The reported count is the number of selected contacts, not a figure returned by the
            // server.
            await ShowAlertOk("Приглашения отправлены", $"Успешно отправлено {selectedContacts.Count} приглашений через сервис");

            // Возвращаемся назад
            await NavigationService.Instance.NavigateBack();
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

    private async Task SendViaSmsManager()
    {
        var selectedContacts = Contacts.Where(c => c.IsSelected).ToList();

        if (selectedContacts.Count == 0)
        {
            await ShowAlertOk("Нет выбранных контактов", "Пожалуйста, выберите хотя бы один контакт для приглашения");
            return;
        }

        try
        {
            IsLoading = true;

            foreach (var contact in selectedContacts)
            {
                // Отправляем SMS через встроенный SMS менеджер для каждого контакта
                if (!await SendDirectSms(contact.Phone))
                    return;
            }

            // Возвращаемся назад
            await NavigationService.Instance.NavigateBack();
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

    /// <summary>
    /// Returns true only after ComposeAsync completes. An unsupported device or any exception shows
    /// an alert and returns false.
    /// </summary>
    private async Task<bool> SendDirectSms(string phoneNumber)
    {
        try
        {

            // Используем встроенный SMS менеджер устройства
            if (Microsoft.Maui.ApplicationModel.Communication.Sms.Default.IsComposeSupported)
            {
                // Получаем ссылку для скачивания приложения
                var downloadUrl = $"{Config.CurrentBaseUrl}{Config.AppUpdateEndpoint}";
                // The invitation link is CurrentBaseUrl and AppUpdateEndpoint joined with no
                // separator.
                var message = new Microsoft.Maui.ApplicationModel.Communication.SmsMessage
                {
                    Body = $"Приглашаем вас установить наше приложение! Скачайте по ссылке: {downloadUrl}",
                    Recipients = new List<string> { phoneNumber }
                };

                // Opens the device's SMS composer with the message filled in. This call is awaited
                // before the next contact is handled.
                await Microsoft.Maui.ApplicationModel.Communication.Sms.Default.ComposeAsync(message);
                return true;
            }
            else
            {
                await ShowAlertOk("Ошибка", "Отправка SMS не поддерживается на этом устройстве");
            }
        }
        catch (Exception ex)
        {
            await ShowAlertOk("Ошибка отправки", $"Не удалось отправить SMS через встроенный менеджер: {ex.Message}");
        }
        return false;
    }
}

public partial class MasterContactComingPage : BaseContentPage
{
    public MasterContactComingPage()
    {
        InitializeComponent();
    }
}
