using System;
using LordaVel.Services;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.State
{
    /// <summary>
    /// Управление состояниями обновления согласно документации widget_states.md
    /// </summary>
    public interface IUpdateStateManager
    {
        /// <summary>
        /// Текущее состояние UI
        /// </summary>
        UpdateState CurrentStateView { get; set; }
        
        /// <summary>
        /// Видимость виджета
        /// </summary>
        bool IsVisible { get; set; }
        
        /// <summary>
        /// Процесс загрузки активен
        /// </summary>
        bool IsDownloading { get; set; }
        
        /// <summary>
        /// Процесс установки активен
        /// </summary>
        bool IsInstalling { get; set; }
        
        /// <summary>
        /// Обновление загружено
        /// </summary>
        bool IsUpdateDownloaded { get; set; }
        
        /// <summary>
        /// Ошибка разрешений
        /// </summary>
        bool HasPermissionError { get; set; }
        
        /// <summary>
        /// Операция выполняется (защита от множественных нажатий)
        /// </summary>
        bool IsOperationInProgress { get; set; }
        
        /// <summary>
        /// Установка завершена
        /// </summary>
        bool IsInstallationCompleted { get; set; }
        
        /// <summary>
        /// Установка APK запущена (нужен алерт после возврата)
        /// </summary>
        bool IsInstallationLaunched { get; set; }
        
        /// <summary>
        /// Сообщение для пользователя
        /// </summary>
        string UpdateMessage { get; set; }
        
        /// <summary>
        /// Информация о версии
        /// </summary>
        string VersionInfo { get; }
        
        /// <summary>
        /// Текст кнопки действия
        /// </summary>
        string UpdateButtonText { get; set; }
        
        /// <summary>
        /// Статус загрузки
        /// </summary>
        string DownloadStatus { get; set; }

        /// <summary>
        /// Статус установки
        /// </summary>
        string InstallStatus { get; set; }

        /// <summary>
        /// Прогресс загрузки в процентах (0-100)
        /// </summary>
        int DownloadProgress { get; set; }
        
        /// <summary>
        /// Возможно ли выполнение обновления
        /// </summary>
        bool CanUpdate { get; }
        
        /// <summary>
        /// Возможно ли отменить загрузку
        /// </summary>
        bool CanCancelDownload { get; }
        
        /// <summary>
        /// Информация об обновлении
        /// </summary>
        AppUpdateInfo CurrentUpdateInfo { get; set; }

        /// <summary>
        /// Состояние с доступным обновлением (желтый виджет)
        /// </summary>
        void SetUpdateAvailableState(AppUpdateInfo updateInfo);

        /// <summary>
        /// Состояние загрузки (синий виджет)
        /// </summary>
        void SetDownloadState();

        /// <summary>
        /// Состояние завершения загрузки (зеленый виджет)
        /// </summary>
        void SetDownloadCompletedState();

        /// <summary>
        /// Состояние установки (синий виджет)
        /// </summary>
        void SetInstallationState();

        /// <summary>
        /// Состояние завершения установки (зеленый виджет)
        /// </summary>
        void SetInstallationCompletedState();

        /// <summary>
        /// Состояние отмены загрузки (непрозрачный виджет успешной установки, прозрачный неуспешный)
        /// </summary>
        void SetDownloadCanceledState();

        /// <summary>
        /// Состояние ошибки (красный виджет)
        /// </summary>
        void SetErrorState(string errorMessage);

        /// <summary>
        /// Сброс всех состояний
        /// </summary>
        void ResetAllStates();
        
        /// <summary>
        /// События состояния
        /// </summary>
        event Action StateChanged;
    }
}
