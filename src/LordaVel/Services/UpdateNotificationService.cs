using System;
using System.Threading.Tasks;
using LordaVel.Services;

namespace LordaVel.Services
{
    /// <summary>
    /// Сервис для управления уведомлениями об обновлениях
    /// </summary>
    public class UpdateNotificationService
    {
        private readonly IVersionService _versionService;
        private readonly NotificationManagerService _notificationService;
        /// <summary>
        /// The last update a check found, returned by GetCurrentUpdateInfo. Only
        /// DismissUpdateNotification clears it.
        /// </summary>
        private AppUpdateInfo? _currentUpdateInfo;

        public UpdateNotificationService(IVersionService versionService, NotificationManagerService notificationService)
        {
            _versionService = versionService;
            _notificationService = notificationService;
        }

        /// <summary>
        /// Проверяет обновления и отображает уведомление, если доступно
        /// </summary>
        public async Task CheckForUpdatesAndNotifyAsync()
        {
            try
            {
                // A null result leaves any stored update info in place.
                var updateInfo = await _versionService.CheckForUpdatesAsync();

                if (updateInfo != null)
                {
                    _currentUpdateInfo = updateInfo;
                    // The info is stored before the notification is posted, so
                    // GetCurrentUpdateInfo returns it even if posting fails.
                    ShowUpdateAvailableNotification(updateInfo);
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to the console, so this method never throws to its
                // caller.
                Console.WriteLine($"Error checking for updates: {ex.Message}");
            }
        }

        /// <summary>
        /// Отображает уведомление о доступном обновлении
        /// </summary>
        public void ShowUpdateAvailableNotification(AppUpdateInfo updateInfo)
        {
            var title = "📱 App Update Available";
            var message = $"Version {updateInfo.Version} is available! Tap to update.";

            // Показываем обычное уведомление с информацией об обновлении
            _notificationService.SendNotification(title, message, null);
        }

        /// <summary>
        /// Скрывает уведомления об обновлении
        /// </summary>
        public void DismissUpdateNotification()
        {
            // Only forgets the stored update info; notifications already posted are left as they
            // are.
            _currentUpdateInfo = null;
        }

        /// <summary>
        /// Возвращает информацию о текущем обновлении
        /// </summary>
        public AppUpdateInfo? GetCurrentUpdateInfo()
        {
            return _currentUpdateInfo;
        }

        /// <summary>
        /// Показывает уведомление о завершении обновления
        /// </summary>
        public void ShowUpdateDownloadedNotification()
        {
            var title = "✅ Update Downloaded";
            var message = "Update is ready to install. Tap to install now.";
            // Shown at once. Each call posts a new notification with a new id, so these stack
            // instead of replacing each other.
            _notificationService.SendNotification(title, message, null);
        }

        /// <summary>
        /// Показывает уведомление об успешной установке
        /// </summary>
        public void ShowUpdateInstalledNotification()
        {
            var title = "🎉 Update Installed";
            var message = "Your app has been updated successfully!";
            _notificationService.SendNotification(title, message, null);
        }

        /// <summary>
        /// Показывает уведомление об ошибке обновления
        /// </summary>
        public void ShowUpdateErrorNotification(string errorMessage)
        {
            var title = "⚠️ Update Error";
            var message = $"Failed to update: {errorMessage}";
            _notificationService.SendNotification(title, message, null);
        }
    }
}
