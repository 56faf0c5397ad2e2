/*
 * Runs the app update screen: it asks the server for a newer build and validates the reply, then
 * downloads and installs it through AppUpdateService, with cancel and history navigation. Each
 * operation sets IsLoading, IsDownloading or IsUpdateDownloaded, raises notifications by hand for
 * the computed properties, and calls UpdateCommandStates so the commands' CanExecute predicates
 * run again. Download progress arrives both through a callback and through the service's
 * DownloadProgressChanged event, which is subscribed in the constructor and removed in Dispose.
 * When StartLoadData finds an update, a background loop shows a reminder toast every five minutes.
 */
using CommunityToolkit.Maui.Core;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Models;
using LordaVel.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace LordaVel.Infrastructure.Base.ViewModels;

public class AppUpdateViewModel : BaseViewModel
{
    private readonly AppUpdateService _appUpdateService;
    private readonly LoggerService _logger;
    private readonly PermissionService _permissionService;
    private readonly DeviceService _deviceService;

    // Поле для истории обновлений
    public ObservableCollection<UpdateHistoryItem> UpdateHistory { get; } = new();

    /// <summary>
    /// Kept as concrete Command instances because ChangeCanExecute is on Command, not ICommand; the
    /// ICommand properties below point to these same objects.
    /// </summary>
    private Command _checkForUpdatesCommand;
    private Command _downloadUpdateCommand;
    private Command _installUpdateCommand;
    private Command _cancelDownloadCommand;
    private Command _navigateToUpdateHistoryCommand;
    /// <summary>
    /// Controls the reminder loop; StartUpdateReminder replaces it on every call, and
    /// StopUpdateReminder cancels and clears it.
    /// </summary>
    private CancellationTokenSource _updateReminderTokenSource;

    public AppUpdateViewModel(
        AppUpdateService appUpdateService,
        LoggerService logger,
        PermissionService permissionService,
        DeviceService deviceService)
    {
        _appUpdateService = appUpdateService;
        _logger = logger;
        _permissionService = permissionService;
        _deviceService = deviceService;

        // Инициализация команд
        _checkForUpdatesCommand = new Command(async () => await CheckForUpdatesAsync(), () => !IsLoading);
        // Download needs a validated update and install needs a finished download; both are
        // disabled while IsLoading is set.
        _downloadUpdateCommand = new Command(DownloadUpdateAsync, () => !IsLoading && AvailableUpdate != null);
        _installUpdateCommand = new Command(InstallUpdateAsync, () => !IsLoading && IsUpdateDownloaded);
        // Cancel depends only on IsDownloading, because IsLoading stays true for the whole
        // download and would otherwise block it.
        _cancelDownloadCommand = new Command(CancelDownloadAsync, () => IsDownloading);
        _navigateToUpdateHistoryCommand = new Command(GoToUpdateHistory);

        CheckForUpdatesCommand = _checkForUpdatesCommand;
        DownloadUpdateCommand = _downloadUpdateCommand;
        InstallUpdateCommand = _installUpdateCommand;
        CancelDownloadCommand = _cancelDownloadCommand;
        NavigateToUpdateHistory = _navigateToUpdateHistoryCommand;

        // Removed again in Dispose; while subscribed, the service's event holds a reference to
        // this view model.
        _appUpdateService.DownloadProgressChanged += OnDownloadProgressChanged;
    }

    // Properties
    public AppUpdateInfo? AvailableUpdate { get; private set; }
    /// <summary>
    /// Computed from AvailableUpdate with no setter, so each place that changes AvailableUpdate
    /// raises this notification explicitly.
    /// </summary>
    public bool IsUpdateAvailable => AvailableUpdate != null;
    public bool IsUpdateDownloaded { get; private set; }
    public bool IsDownloading { get; private set; }
    /// <summary>
    /// True only while an update is known and not yet downloaded; after a successful download it is
    /// false even though AvailableUpdate is still set.
    /// </summary>
    public bool ShowUpdateBadge => IsUpdateAvailable && !IsUpdateDownloaded;
    public int DownloadProgress { get; private set; }
    /// <summary>
    /// With DownloadProgress 42 the text starts with "42%".
    /// </summary>
    public string DownloadProgressText => $"{DownloadProgress}% загружено";
    public string UpdateNotificationMessage => IsUpdateAvailable
        ? $"⚠️ Доступно обновление: {AvailableUpdate?.Version}"
        : "Приложение актуально";

    // Commands
    public ICommand CheckForUpdatesCommand { get; }
    public ICommand DownloadUpdateCommand { get; }
    public ICommand InstallUpdateCommand { get; }
    public ICommand CancelDownloadCommand { get; }
    public ICommand NavigateToUpdateHistory { get; }

    // Обработка параметров навигации
    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        try
        {
            // Each flag acts only when the key is present and its value is a boxed bool true; a
            // missing key, false or the string "true" is ignored.
            if (parameters.TryGetValue("autoCheck", out var autoCheckObj) && autoCheckObj is bool autoCheck && autoCheck)
            {
                await CheckForUpdatesAsync();
            }

            if (parameters.TryGetValue("showHistory", out var showHistoryObj) && showHistoryObj is bool showHistory && showHistory)
            {
                // GoToUpdateHistory sends this key when it navigates.
                await LoadUpdateHistory();
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
    }

    public override async Task OnAppearing()
    {
        await base.OnAppearing();

        // Автоматическая проверка при открытии страницы
        if (AvailableUpdate == null)
        {
            await CheckForUpdatesAsync();
        }
    }

    public async Task StartLoadData()
    {
        try
        {
            // Order matters: the history loads first, then the server check fills AvailableUpdate,
            // and only after that can the reminder condition below be evaluated.
            IsLoading = true;
            IsRefreshing = true;

            // Загрузка истории обновлений
            await LoadUpdateHistory();

            // Проверка доступных обновлений
            await CheckForUpdatesAsync();

            // Если есть обновления, показываем напоминание
            if (IsUpdateAvailable)
            {
                // The reminder loop re-reads IsUpdateAvailable and IsUpdateDownloaded itself
                // before each wait.
                StartUpdateReminder();
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            // Reset in finally so the commands become usable again even if a step throws.
            IsLoading = false;
            IsRefreshing = false;
            UpdateCommandStates();
        }
    }

    // Загрузка истории обновлений
    private async Task LoadUpdateHistory()
    {
        // Builds three successful entries dated 7, 14 and 21 days before now and hands them to
        // Helper.UpdateCollection; the callback copies Version, InstallDate and Success from
        // readItem onto item.
        try
        {
            // Временная заглушка, пока сервер не поддерживает историю
            var history = new List<UpdateHistoryItem>
            {
                new UpdateHistoryItem("1.2.3", DateTime.Now.AddDays(-7), true),
                new UpdateHistoryItem("1.2.2", DateTime.Now.AddDays(-14), true),
                new UpdateHistoryItem("1.2.1", DateTime.Now.AddDays(-21), true),
            };

            Helper.UpdateCollection(history.ToArray(), UpdateHistory, (item, readItem) =>
            {
                item.Version = readItem.Version;
                item.InstallDate = readItem.InstallDate;
                item.Success = readItem.Success;
            });
        }
        catch (Exception ex)
        {
            await WrapException(ex, false);
        }
    }

    // Проверка обновлений
    public async Task CheckForUpdatesAsync()
    {
        try
        {
            IsLoading = true;

            // Получаем текущую версию
            var currentVersion = await GetCurrentVersionAsync();
            // The request body carries the current version, the fixed platform value "android" and
            // this device id; the reply's Data is kept only after IsValidUpdate accepts it.
            var deviceId = await GetDeviceIdAsync();

            // Выполняем запрос на сервер через BaseViewModel
            var updateInfo = await CallApiPost<AppUpdateInfo>(
                Config.AppCheckEndpoint,
                new { currentVersion, platform = "android", deviceId },
                useConnectionHandler: false);

            // Проверяем обновление перед сохранением
            if (updateInfo?.Data != null && await IsValidUpdate(updateInfo.Data, currentVersion))
            {
                // The computed properties depend on AvailableUpdate, so their notifications and
                // the command refresh come before the user is notified and possibly navigated.
                AvailableUpdate = updateInfo.Data;
                OnPropertyChanged(nameof(IsUpdateAvailable));
                OnPropertyChanged(nameof(AvailableUpdate));
                OnPropertyChanged(nameof(ShowUpdateBadge));
                OnPropertyChanged(nameof(UpdateNotificationMessage));
                UpdateCommandStates();

                await ShowUpdateAvailableNotification(updateInfo.Data);
            }
            else
            {
                // A null Data, an incomplete reply or a version that is not newer each clear any
                // update stored earlier.
                AvailableUpdate = null;
                OnPropertyChanged(nameof(IsUpdateAvailable));
                OnPropertyChanged(nameof(AvailableUpdate));
                OnPropertyChanged(nameof(ShowUpdateBadge));
                OnPropertyChanged(nameof(UpdateNotificationMessage));
                UpdateCommandStates();
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
            // A failed request also clears the update, which disables the download command.
            AvailableUpdate = null;
            OnPropertyChanged(nameof(IsUpdateAvailable));
            OnPropertyChanged(nameof(AvailableUpdate));
            OnPropertyChanged(nameof(ShowUpdateBadge));
            OnPropertyChanged(nameof(UpdateNotificationMessage));
            UpdateCommandStates();
        }
        finally
        {
            IsLoading = false;
            OnPropertyChanged(nameof(IsLoading));
            UpdateCommandStates();
        }
    }

    // Скачивание обновления
    public async void DownloadUpdateAsync()
    {
        try
        {
            // Reached when the method is called directly or while the command's CanExecute state
            // is stale.
            if (AvailableUpdate == null)
            {
                await ShowToast("Нет доступных обновлений", ToastDuration.Short);
                return;
            }

            IsLoading = true;
            IsDownloading = true;
            // Progress is reset first so a previous or cancelled run does not show through;
            // afterwards both the callback and OnDownloadProgressChanged write DownloadProgress.
            DownloadProgress = 0;
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(IsDownloading));
            OnPropertyChanged(nameof(DownloadProgressText));
            UpdateCommandStates();

            await _appUpdateService.DownloadUpdateAsync(
                AvailableUpdate.DownloadUrl,
                progress =>
                {
                    DownloadProgress = progress;
                    OnPropertyChanged(nameof(DownloadProgressText));
                });

            // This enables InstallUpdateCommand once UpdateCommandStates queries it again.
            IsUpdateDownloaded = true;
            OnPropertyChanged(nameof(IsUpdateDownloaded));
            UpdateCommandStates();

            await ShowToast("Обновление успешно загружено!", ToastDuration.Short);
        }
        catch (Exception ex)
        {
            await WrapException(ex);
            // A failed or interrupted download leaves nothing to install.
            IsUpdateDownloaded = false;
            OnPropertyChanged(nameof(IsUpdateDownloaded));
        }
        finally
        {
            IsLoading = false;
            // Cleared in every outcome, which turns the cancel command off.
            IsDownloading = false;
            OnPropertyChanged(nameof(IsDownloading));
            UpdateCommandStates();
        }
    }

    // Установка и перезапуск
    public async void InstallUpdateAsync()
    {
        try
        {
            IsLoading = true;

            var confirm = await ShowAlertYesNo(
                "Установить обновление",
                "Вы действительно хотите установить это обновление?");

            // Declining returns early; the finally block still resets IsLoading and refreshes the
            // commands.
            if (!confirm) return;

            await _appUpdateService.InstallUpdateAsync();

            // Disables the install command until another download completes.
            IsUpdateDownloaded = false;
            OnPropertyChanged(nameof(IsUpdateDownloaded));
            UpdateCommandStates();
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            IsLoading = false;
            UpdateCommandStates();
        }
    }

    // Отмена загрузки
    public async void CancelDownloadAsync()
    {
        try
        {
            IsLoading = true;
            // This only asks the service to stop; whenever the pending DownloadUpdateAsync call
            // ends, its own finally also clears IsDownloading.
            await _appUpdateService.CancelDownloadAsync();

            IsDownloading = false;
            // Progress goes back to 0, so the text shows 0% after cancelling.
            DownloadProgress = 0;
            OnPropertyChanged(nameof(DownloadProgressText));
            OnPropertyChanged(nameof(IsDownloading));
            UpdateCommandStates();

            await ShowToast("Загрузка отменена", ToastDuration.Short);
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            IsLoading = false;
            UpdateCommandStates();
        }
    }

    // Валидация обновления
    private async Task<bool> IsValidUpdate(AppUpdateInfo updateInfo, string currentVersion)
    {
        try
        {
            // Проверяем наличие всех необходимых полей
            if (updateInfo == null) return false;
            if (string.IsNullOrEmpty(updateInfo.Version)) return false;
            if (string.IsNullOrEmpty(updateInfo.DownloadUrl)) return false;
            // The required fields are checked before the versions are compared; a reply that has a
            // Version but BuildNumber 0 is rejected without calling IsNewerThan.
            if (updateInfo.BuildNumber <= 0) return false;

            // Проверяем, что версия действительно новее
            return updateInfo.IsNewerThan(currentVersion);
        }
        catch (Exception ex)
        {
            // Any exception during validation counts as an invalid update instead of propagating
            // into CheckForUpdatesAsync.
            await WrapException(ex, false);
            return false;
        }
    }

    #region Идентификатор устройства

    private async Task<string> GetDeviceIdAsync()
    {
        try
        {
            // Используем полученный из внедрения зависимости DeviceService
            return await _deviceService.GetDeviceIdAsync();
        }
        catch (Exception ex)
        {
            await WrapException(ex, false);
            // Fallback id built from a fresh Guid on each failed call, so two failures produce two
            // different ids.
            return $"mobile-device-{Guid.NewGuid()}";
        }
    }

    #endregion

    #region Методы обработки обновлений

    // Показ уведомления
    private async Task ShowUpdateAvailableNotification(AppUpdateInfo updateInfo)
    {
        // Shows a toast, then an awaited OK alert, then navigates; navigation is skipped when the
        // current Shell page is already AppUpdatePage and still happens when Shell.Current is
        // null, because the pattern test is then true.
        try
        {
            // Toast уведомление
            await ShowToast($"⚠️ Доступно обновление: {updateInfo.Version}", ToastDuration.Short);

            // Предложение установить обновление
            await ShowAlertOk("Обновление доступно",
                $"⚠️ Доступна новая версия {updateInfo.Version}.\n\n" +
                "Нажмите 'ОК' для перехода на страницу обновления.");

            // Автоматический переход на страницу обновления (когда она ещё не открыта)
            if (Shell.Current?.CurrentPage is not Pages.AppUpdatePage)
                await NavigationService.Instance.NavigateTo("AppUpdatePage");
        }
        catch (Exception ex)
        {
            await WrapException(ex, false);
        }
    }

    // Напоминание о необходимости обновления
    private void StartUpdateReminder()
    {
        try
        {
            // Cancelling the earlier source first stops its loop before a new one starts.
            _updateReminderTokenSource?.Cancel();
            _updateReminderTokenSource = new CancellationTokenSource();
            var token = _updateReminderTokenSource.Token;

            // The loop is not awaited, so the catch below only sees errors raised while setting it
            // up. Conditions are checked before each five-minute wait, and a cancelled token makes
            // Task.Delay throw, which ends the loop.
            Task.Run(async () =>
            {
                while (!IsUpdateDownloaded && IsUpdateAvailable)
                {
                    await Task.Delay(TimeSpan.FromMinutes(5), token);

                    if (token.IsCancellationRequested)
                        break;

                    await ShowPersistentUpdateReminder();
                }
            }, token);
        }
        catch (Exception ex)
        {
            _logger.LogError($"Failed to start update reminder: {ex.Message}", null);
        }
    }

    private async Task ShowPersistentUpdateReminder()
    {
        try
        {
            var shortMessage = $"⚠️ Не забудьте обновить приложение до версии {AvailableUpdate?.Version}";
            await ShowToast(shortMessage, ToastDuration.Short);
        }
        catch (Exception ex)
        {
           await WrapException(ex, false);
        }
    }

    // Остановка напоминания о необходимости обновления
    public void StopUpdateReminder()
    {
        try
        {
            // Setting the field to null after cancelling means a later Stop or Start does not
            // touch the already cancelled source; Dispose calls this method.
            _updateReminderTokenSource?.Cancel();
            _updateReminderTokenSource = null;
        }
        catch (Exception ex)
        {
            _logger.LogError($"Failed to stop update reminder: {ex.Message}", null);
        }
    }

    // Обработка прогресса скачивания
    private void OnDownloadProgressChanged(int progress)
    {
        // Raises DownloadProgress itself as well as the text; the download callback path raises
        // only the text.
        DownloadProgress = progress;
        OnPropertyChanged(nameof(DownloadProgress));
        OnPropertyChanged(nameof(DownloadProgressText));
    }

    public async void GoToUpdateHistory()
    {
        await NavigationService.Instance.NavigateTo("UpdateHistoryPage",
            new Dictionary<string, object> { ["showHistory"] = true });
    }

    #endregion

    #region Вспомогательные методы

    // Обновление состояния команд
    private void UpdateCommandStates()
    {
        // ChangeCanExecute raises CanExecuteChanged, so bound controls run the constructor's
        // predicates again; call this after any change to IsLoading, IsDownloading,
        // IsUpdateDownloaded or AvailableUpdate.
        _checkForUpdatesCommand.ChangeCanExecute();
        _downloadUpdateCommand.ChangeCanExecute();
        _installUpdateCommand.ChangeCanExecute();
        _cancelDownloadCommand.ChangeCanExecute();
        _navigateToUpdateHistoryCommand.ChangeCanExecute();
    }

    // Очистка ресурсов
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // The unsubscribe, the reminder stop and the request cancellation run only for managed
            // disposal, before the base class cleans up.
            _appUpdateService.DownloadProgressChanged -= OnDownloadProgressChanged;
            StopUpdateReminder();
            CancelNetworkRequests();
        }

        base.Dispose(disposing);
    }

        #endregion
}
