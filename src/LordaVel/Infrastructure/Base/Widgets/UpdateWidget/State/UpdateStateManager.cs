/*
 * Holds all state of the update widget in one observable object. Each property setter stores a new
 * value only when it differs, then raises the argument-less StateChanged event, so listeners must
 * re-read whatever they display. The Set…State methods move the widget between stages by assigning
 * many properties in turn, and each change fires its own event, so a listener can observe a
 * half-updated combination partway through a call. Four booleans (IsDefaultState, IsProgressState,
 * IsCompletedState, IsErrorState) act as one-of-four view switches, and most methods also record
 * the same choice in CurrentStateView. CanUpdate, CanCancelDownload and VersionInfo are computed
 * on read and never raise events of their own.
 */
using LordaVel.Services;
using System;
using CommunityToolkit.Maui;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.State
{
    public class UpdateStateManager : IUpdateStateManager
    {
        private AppUpdateInfo _currentUpdateInfo;
        private bool _isVisible;
        private bool _isDownloading;
        private bool _isInstalling;
        private bool _isUpdateDownloaded;
        private bool _hasPermissionError;
        private bool _isOperationInProgress;
        private bool _isInstallationCompleted;
        private bool _isInstallationLaunched;
        /// <summary>
        /// The two status texts start as preparation messages, and ResetAllStates puts these same
        /// strings back.
        /// </summary>
        private string _downloadStatus = "Подготовка к загрузке...";
        private string _installStatus = "Подготовка к установке...";
        private int _downloadProgress;
        private UpdateState _currentStateView;
        private bool _isDefaultState;
        private bool _isProgressState;
        private bool _isCompletedState;
        private bool _isErrorState;
        /// <summary>
        /// Unlike the status texts, the update message and button text are not restored by
        /// ResetAllStates.
        /// </summary>
        private string _updateMessage = "Проверка обновлений...";
        private string _updateButtonText = "Скачать обновление";

        /// <summary>
        /// Raised synchronously inside the setter, on the thread that made the assignment, for
        /// example inside the download progress callback used by ExecuteUpdateAsync.
        /// </summary>
        public event Action StateChanged;

        private void OnStateChanged()
        {
            // With no subscribers the null-conditional call does nothing.
            StateChanged?.Invoke();
        }

        public AppUpdateInfo CurrentUpdateInfo
        {
            get => _currentUpdateInfo;
            set
            {
                // Assigning the same info again raises nothing. VersionInfo is derived from this
                // value, so this event is also the only notice that VersionInfo changed.
                if (_currentUpdateInfo != value)
                {
                    _currentUpdateInfo = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsInstalling
        {
            get => _isInstalling;
            set
            {
                if (_isInstalling != value)
                {
                    _isInstalling = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsUpdateDownloaded
        {
            get => _isUpdateDownloaded;
            set
            {
                if (_isUpdateDownloaded != value)
                {
                    _isUpdateDownloaded = value;
                    OnStateChanged();
                }
            }
        }

        public bool HasPermissionError
        {
            get => _hasPermissionError;
            set
            {
                if (_hasPermissionError != value)
                {
                    _hasPermissionError = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsOperationInProgress
        {
            get => _isOperationInProgress;
            set
            {
                if (_isOperationInProgress != value)
                {
                    _isOperationInProgress = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsInstallationCompleted
        {
            get => _isInstallationCompleted;
            set
            {
                if (_isInstallationCompleted != value)
                {
                    _isInstallationCompleted = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsInstallationLaunched
        {
            get => _isInstallationLaunched;
            set
            {
                if (_isInstallationLaunched != value)
                {
                    _isInstallationLaunched = value;
                    OnStateChanged();
                }
            }
        }

        public string DownloadStatus
        {
            get => _downloadStatus;
            set
            {
                // String != compares contents, so writing identical text, as happens on repeated
                // SetDownloadState calls, fires no event.
                if (_downloadStatus != value)
                {
                    _downloadStatus = value;
                    OnStateChanged();
                }
            }
        }

        public string InstallStatus
        {
            get => _installStatus;
            set
            {
                if (_installStatus != value)
                {
                    _installStatus = value;
                    OnStateChanged();
                }
            }
        }

        public int DownloadProgress
        {
            get => _downloadProgress;
            set
            {
                // No range is enforced here; the value is whatever integer the download callback
                // passes. SetDownloadState and SetDownloadCanceledState reset it to 0.
                if (_downloadProgress != value)
                {
                    _downloadProgress = value;
                    OnStateChanged();
                }
            }
        }

        public UpdateState CurrentStateView
        {
            get => _currentStateView;
            set
            {
                if (_currentStateView != value)
                {
                    _currentStateView = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsDefaultState
        {
            get => _isDefaultState;
            set
            {
                if (_isDefaultState != value)
                {
                    _isDefaultState = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsProgressState
        {
            get => _isProgressState;
            set
            {
                if (_isProgressState != value)
                {
                    _isProgressState = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsCompletedState
        {
            get => _isCompletedState;
            set
            {
                if (_isCompletedState != value)
                {
                    _isCompletedState = value;
                    OnStateChanged();
                }
            }
        }

        public bool IsErrorState
        {
            get => _isErrorState;
            set
            {
                if (_isErrorState != value)
                {
                    _isErrorState = value;
                    OnStateChanged();
                }
            }
        }

        public string UpdateMessage
        {
            get => _updateMessage;
            set
            {
                if (_updateMessage != value)
                {
                    _updateMessage = value;
                    OnStateChanged();
                }
            }
        }

        public string VersionInfo
        {
            // Example: Version 2.1.0 with a release date gives "Версия 2.1.0 • " followed by the
            // date in the current culture's short date pattern. Without info, the fixed fallback
            // text is returned.
            get => CurrentUpdateInfo != null ? $"Версия {CurrentUpdateInfo.Version} • {CurrentUpdateInfo.ReleaseDate:d}" : "Версия не определена";
        }

        public string UpdateButtonText
        {
            get => _updateButtonText;
            set
            {
                if (_updateButtonText != value)
                {
                    // The log is written before the assignment so that it records both the old and
                    // the new text.
                    ServiceLocator.Logger?.LogDebug($"[UPDATE STATE] UpdateButtonText changing from '{_updateButtonText}' to '{value}'");
                    _updateButtonText = value;
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Example: a visible, idle widget with info and no launched installer gives true. Once
        /// SetInstallationCompletedState sets IsInstallationLaunched, this stays false until
        /// ResetAllStates clears that flag.
        /// </summary>
        public bool CanUpdate => IsVisible && !IsDownloading && !IsInstalling && !IsInstallationLaunched && CurrentUpdateInfo != null;
        /// <summary>
        /// Cancelling is allowed only during a download, and never after the installer was
        /// launched.
        /// </summary>
        public bool CanCancelDownload => IsDownloading && !IsInstallationLaunched;

        /// <summary>
        /// Shows the widget for the given info in the default view. It sets the four view flags but
        /// leaves CurrentStateView and the operation flags untouched.
        /// </summary>
        public void SetUpdateAvailableState(AppUpdateInfo updateInfo)
        {
            CurrentUpdateInfo = updateInfo;
            IsVisible = true;
            
            IsDefaultState = true;
            IsProgressState = false;
            IsCompletedState = false;
            IsErrorState = false;
            
            UpdateButtonText = "Скачать обновление";
        }

        /// <summary>
        /// Marks a download as running, resets progress to 0 and selects the progress view.
        /// ExecuteUpdateAsync calls it before starting the download.
        /// </summary>
        public void SetDownloadState()
        {
            IsDownloading = true;
            IsInstalling = false;
            IsOperationInProgress = true;
            UpdateButtonText = "Скачивание...";
            DownloadProgress = 0;
            DownloadStatus = "Начало загрузки...";
            CurrentStateView = UpdateState.ProgressState;
            
            IsDefaultState = false;
            IsProgressState = true;
            IsCompletedState = false;
            IsErrorState = false;
        }

        /// <summary>
        /// Clears the running flags and sets IsUpdateDownloaded, which makes the next
        /// ExecuteUpdateAsync skip straight to installation. The button label now offers to
        /// install.
        /// </summary>
        public void SetDownloadCompletedState()
        {
            IsDownloading = false;
            IsOperationInProgress = false;
            IsUpdateDownloaded = true;
            UpdateButtonText = "Установить обновление";
            DownloadStatus = "Загрузка завершена! Готово к установке.";
            CurrentStateView = UpdateState.DefaultState;
            
            IsDefaultState = true;
            IsProgressState = false;
            IsCompletedState = false;
            IsErrorState = false;
        }

        /// <summary>
        /// Leaves IsDownloading alone; after SetDownloadCompletedState it is already false.
        /// </summary>
        public void SetInstallationState()
        {
            IsInstalling = true;
            IsOperationInProgress = true;
            IsInstallationCompleted = false;
            UpdateButtonText = "Установка...";
            UpdateMessage = "Запуск системного установщика...";
            InstallStatus = "Подготовка установки...";
            CurrentStateView = UpdateState.ProgressState;
            
            IsDefaultState = false;
            IsProgressState = true;
            IsCompletedState = false;
            IsErrorState = false;
        }

        /// <summary>
        /// Besides selecting the completed view, this hides the widget and clears
        /// IsUpdateDownloaded. The IsInstallationLaunched flag set here keeps CanUpdate and
        /// CanCancelDownload false afterwards.
        /// </summary>
        public void SetInstallationCompletedState()
        {
            IsInstalling = false;
            IsOperationInProgress = false;
            IsInstallationCompleted = true;
            IsInstallationLaunched = true;
            UpdateButtonText = "Установка запущена";
            UpdateMessage = "Системный установщик запущен. Пожалуйста, следуйте инструкциям на экране для завершения установки.";
            CurrentStateView = UpdateState.CompletedState;
            
            IsDefaultState = false;
            IsProgressState = false;
            IsCompletedState = true;
            IsErrorState = false;
            
            IsVisible = false;
            IsUpdateDownloaded = false;
        }

        /// <summary>
        /// Returns to the default view with the download label and zero progress.
        /// IsOperationInProgress and UpdateMessage keep their current values.
        /// </summary>
        public void SetDownloadCanceledState()
        {
            IsDownloading = false;
            IsUpdateDownloaded = false;
            DownloadProgress = 0;
            DownloadStatus = "Загрузка отменена";
            UpdateButtonText = "Скачать обновление";
            CurrentStateView = UpdateState.DefaultState;
            
            IsDefaultState = true;
            IsProgressState = false;
            IsCompletedState = false;
            IsErrorState = false;
        }

        /// <summary>
        /// Changes only the message and the view. Callers such as ExecuteUpdateAsync clear the
        /// operation flags themselves beforehand.
        /// </summary>
        public void SetErrorState(string errorMessage)
        {
            UpdateMessage = errorMessage;
            CurrentStateView = UpdateState.ErrorState;
            
            IsDefaultState = false;
            IsProgressState = false;
            IsCompletedState = false;
            IsErrorState = true;
        }

        /// <summary>
        /// Clears the operation flags, the update info and the progress, and restores both status
        /// texts. Visibility, the view flags, CurrentStateView, UpdateMessage and the button text
        /// are left as they were.
        /// </summary>
        public void ResetAllStates()
        {
            IsDownloading = false;
            IsInstalling = false;
            IsUpdateDownloaded = false;
            IsOperationInProgress = false;
            IsInstallationCompleted = false;
            IsInstallationLaunched = false;
            HasPermissionError = false;
            CurrentUpdateInfo = null;
            DownloadProgress = 0;
            DownloadStatus = "Подготовка к загрузке...";
            InstallStatus = "Подготовка к установке...";
        }
    }
}
