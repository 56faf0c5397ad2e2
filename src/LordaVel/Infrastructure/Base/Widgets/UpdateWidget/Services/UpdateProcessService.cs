/*
 * Runs an app update from download to installer launch, pushing every stage into a shared
 * UpdateStateManager that the UI observes through its StateChanged event. ExecuteUpdateAsync
 * downloads first unless IsUpdateDownloaded is already set, and then installs. On failure it
 * clears the operation flags and switches to the error view. CancelDownloadAsync acts only while a
 * download is marked as running, and it reports its own failures through DownloadStatus and the
 * logger rather than the error view.
 */
using LordaVel.Infrastructure.Base.Widgets.UpdateWidget.State;
using LordaVel.Services;
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.Services
{
    public class UpdateProcessService : IUpdateProcessService
    {
        private readonly AppUpdateService _appUpdateService;
        private readonly UpdateStateManager _stateManager;
        private readonly IUpdateWidgetService _updateWidgetService;

        public UpdateProcessService(
            AppUpdateService appUpdateService,
            UpdateStateManager stateManager,
            IUpdateWidgetService updateWidgetService)
        {
            _appUpdateService = appUpdateService;
            _stateManager = stateManager;
            _updateWidgetService = updateWidgetService;
        }

        public async Task ExecuteUpdateAsync()
        {
            // Without update info there is no download URL, so the call returns quietly and leaves
            // the state as it is.
            if (_stateManager.CurrentUpdateInfo == null)
            {
                return;
            }

            try
            {
                if (!_stateManager.IsUpdateDownloaded)
                {
                    // Начинаем загрузку
                    _stateManager.SetDownloadState();
                    
                    // Each progress value the service reports is written straight into
                    // DownloadProgress, and the setter raises StateChanged only when the number
                    // actually changes.
                    await _appUpdateService.DownloadUpdateAsync(_stateManager.CurrentUpdateInfo.DownloadUrl,
                        progress => _stateManager.DownloadProgress = progress
                    );

                    // Загрузка завершена
                    _stateManager.SetDownloadCompletedState();
                    
                    // Сразу начинаем установку
                    _stateManager.SetInstallationState();
                    await _appUpdateService.InstallUpdateAsync();
                    _stateManager.SetInstallationCompletedState();
                    
                    // SetInstallationCompletedState has already set both of these to false, and
                    // the setters skip unchanged values, so these assignments raise no further
                    // event.
                    _stateManager.IsVisible = false;
                    _stateManager.IsUpdateDownloaded = false; // Сбрасываем флаг
                }
                else
                {
                    // Файл уже загружен, запускаем установку
                    _stateManager.SetInstallationState();
                    await _appUpdateService.InstallUpdateAsync();
                    _stateManager.SetInstallationCompletedState();
                    
                    _stateManager.IsVisible = false;
                    _stateManager.IsUpdateDownloaded = false; // Сбрасываем флаг
                }
            }
            catch (Exception ex)
            {
                // Операция прервана: снова можно обновиться
                _stateManager.IsDownloading = false;
                _stateManager.IsInstalling = false;
                // SetErrorState only switches the view and message, so the flags are cleared here.
                // With IsDownloading and IsInstalling false, CanUpdate can turn true again while
                // the widget is visible and no installer was launched.
                _stateManager.IsOperationInProgress = false;
                _stateManager.SetErrorState(ex.Message);
            }
        }

        public async Task CancelDownloadAsync()
        {
            try
            {
                if (_stateManager.IsDownloading)
                {
                    // The status text changes before the cancel is awaited, so the UI shows it
                    // while the service stops the download.
                    _stateManager.DownloadStatus = "Отмена загрузки...";
                    
                    // Отменяем загрузку
                    await _appUpdateService.CancelDownloadAsync();
                    
                    // Сбрасываем состояние
                    _stateManager.SetDownloadCanceledState();
                }
            }
            catch (Exception ex)
            {
                // A failed cancel leaves IsDownloading and the view unchanged; only the status
                // text and a debug log record it.
                _stateManager.DownloadStatus = "Ошибка отмены: " + ex.Message;
                ServiceLocator.Logger?.LogDebug($"[UPDATE ERROR] Cancel failed: {ex.Message}");
            }
        }
    }
}
