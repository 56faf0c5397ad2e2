/*
 * View model behind the update widget's bindings. LoadData asks the server whether a newer version
 * exists and, if so, shows the widget with version text. UpdateCommand runs UpdateApp, which
 * downloads the update, launches the installer and hides the widget two seconds later, changing
 * only the button text at each stage. It keeps its own copies of visibility and texts, separate
 * from UpdateStateManager.
 */
using LordaVel.Infrastructure.Base.Models;
using LordaVel.Infrastructure.Base.ViewModels;
using System.Windows.Input;
using LordaVel.Services;
using AppUpdateInfo = LordaVel.Infrastructure.Base.Models.AppUpdateInfo;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget;

public class UpdateWidgetViewModel : BaseViewModel
{
    public ICommand UpdateCommand { get; }
    public ICommand DismissCommand { get; }


    private AppUpdateInfo _currentUpdateInfo;

    private string _updateMessage = "Новая версия доступна!";

    /// <summary>
    /// The constructor replaces this initial text with the checking message.
    /// </summary>
    private string _versionInfo = "Версия 1.0.1 • Улучшения производительности";

    private bool _isVisible;

    private bool _isUpdateAvailable;

    private string _updateButtonText = "Скачать обновление";

    public string UpdateMessage
    {
        get => _updateMessage;
        set => SetProperty(ref _updateMessage, value, nameof(UpdateMessage));
    }

    public string VersionInfo
    {
        get => _versionInfo;
        set => SetProperty(ref _versionInfo, value, nameof(VersionInfo));
    }

    public bool IsVisible
    {
        get => _isVisible;
        set => SetProperty(ref _isVisible, value, nameof(IsVisible));
    }

    public bool IsUpdateAvailable
    {
        get => _isUpdateAvailable;
        set => SetProperty(ref _isUpdateAvailable, value, nameof(IsUpdateAvailable));
    }

    public string UpdateButtonText
    {
        get => _updateButtonText;
        set => SetProperty(ref _updateButtonText, value, nameof(UpdateButtonText));
    }

    private readonly AppUpdateService _appUpdateService;

    public UpdateWidgetViewModel(AppUpdateService appUpdateService)
    {
        _appUpdateService = appUpdateService;
        
        UpdateCommand = new Command(async () => await UpdateApp());
        // Dismiss only hides the widget. IsUpdateAvailable stays true, so UpdateCommand still
        // works if it is invoked.
        DismissCommand = new Command(() => IsVisible = false);

        IsUpdateAvailable = false;
        IsVisible = false;

        // Инициализация текстовых состояний
        UpdateMessage = "Новая версия доступна!";
        VersionInfo = "Проверка обновлений...";
        UpdateButtonText = "Скачать обновление";
    }

    protected override async Task LoadData()
    {
        try
        {
            var currentVersion = await GetCurrentVersionAsync();
            
            // Posts the current version with a fixed android platform value, and the response is
            // deserialized into AppUpdateInfo.
            var updateInfo = await CallApiPostBase<AppUpdateInfo>(Config.AppCheckEndpoint, new
            {
                CurrentVersion = currentVersion,
                Platform = "android"
            });

            // IsNewerThan compares the response with the installed version; a response that is not
            // newer hides the widget.
            if (updateInfo.IsNewerThan(currentVersion))
            {
                // This is the only place the field is set. Whenever UpdateApp passes its
                // IsUpdateAvailable check, this field holds the info from the same response.
                _currentUpdateInfo = updateInfo;
                IsUpdateAvailable = true;
                IsVisible = true;
                
                // Установка текста для доступного обновления
                UpdateMessage = "Новая версия доступна!";
                VersionInfo = $"Версия {updateInfo.Version} • {updateInfo.ReleaseDate:d}";
                UpdateButtonText = "Скачать обновление";
            }
            else
            {
                IsUpdateAvailable = false;
                IsVisible = false;
            }
        }
        catch (Exception err)
        {
            // Errors go to WrapException and then hide the widget, just as when no update is
            // found.
            await WrapException(err);
            IsUpdateAvailable = false;
            IsVisible = false;
        }
    }

    /// <summary>
    /// These four helpers change only the button label; no progress or message is updated.
    /// </summary>
    private void SetDownloadState()
    {
        UpdateButtonText = "Скачивание...";
    }

    private void SetDownloadCompletedState()
    {
        UpdateButtonText = "Установить обновление";
    }

    private void SetInstallationState()
    {
        UpdateButtonText = "Установка...";
    }

    private void SetInstallationCompletedState()
    {
        UpdateButtonText = "Установка запущена";
    }

    private async Task UpdateApp()
    {
        // Ignores taps when no update is known or a run is already in progress. The IsLoading flag
        // set next blocks a second tap until the finally block clears it.
        if (!IsUpdateAvailable || IsLoading) return;
        IsLoading = true;

        try
        {
            // Устанавливаем состояние загрузки
            SetDownloadState();

            // No progress callback is passed, so the button label is the only sign that the
            // download is running.
            await _appUpdateService.DownloadUpdateAsync(_currentUpdateInfo.DownloadUrl);

            // После успешного скачивания
            SetDownloadCompletedState();
            
            // Устанавливаем состояние установки
            SetInstallationState();

            await _appUpdateService.InstallUpdateAsync();

            // После запуска установки
            SetInstallationCompletedState();
            
            // Скрываем виджет через 2 секунды после успешного запуска
            await Task.Delay(2000);
            IsVisible = false;
        }
        catch (Exception ex)
        {
            await WrapException(ex);
            // IsUpdateAvailable stays true, so the next tap repeats the whole download. The error
            // text replaces the version line.
            UpdateButtonText = "Повторить загрузку";
            UpdateMessage = "Ошибка загрузки обновления";
            VersionInfo = ex.Message;
        }
        finally
        {
            // Runs on both success and failure, which lets UpdateCommand proceed again.
            IsLoading = false;
        }
    }
}
