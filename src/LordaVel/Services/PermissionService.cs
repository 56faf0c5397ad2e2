using Microsoft.Maui.ApplicationModel;
using LordaVel.Infrastructure.Base;

#if ANDROID
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.App;
#endif

namespace LordaVel.Services
{
    /// <summary>
    /// Сервис для проверки и запроса разрешений
    /// </summary>
    public class PermissionService
    {
        /// <summary>
        /// Проверяет наличие разрешения
        /// </summary>
        public async Task<bool> CheckPermissionAsync(string permission)
        {
#if ANDROID
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return true; // Разрешения не нужны на старых версиях Android

            var context = Android.App.Application.Context;
            var status = context.CheckSelfPermission(permission);
            return status == Permission.Granted;
#else
            return true; // На других платформах разрешения не нужны
#endif
        }

        /// <summary>
        /// Проверяет разрешение на доступ к хранилищу
        /// </summary>
        public async Task<bool> CheckStoragePermissionAsync()
        {
#if ANDROID
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu) // Android 13+
            {
                return await CheckPermissionAsync("android.permission.READ_MEDIA_IMAGES");
            }
            else
            {
                return await CheckPermissionAsync("android.permission.WRITE_EXTERNAL_STORAGE");
            }
#else
            return false;
#endif
        }

        /// <summary>
        /// Запрашивает разрешение
        /// </summary>
        public async Task<bool> RequestPermissionAsync(string permission)
        {
#if ANDROID
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return true; // Разрешения не нужны на старых версиях Android

            try
            {
                var status = permission switch
                {
                    "android.permission.READ_MEDIA_IMAGES" => await Permissions.RequestAsync<Permissions.Photos>(),
                    "android.permission.WRITE_EXTERNAL_STORAGE" => await Permissions.RequestAsync<Permissions.StorageWrite>(),
                    "android.permission.POST_NOTIFICATIONS" => await Permissions.RequestAsync<Permissions.PostNotifications>(),
                    _ => PermissionStatus.Denied
                };

                return status == PermissionStatus.Granted;
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger?.LogDebug($"[PERMISSION ERROR] Failed to request permission: {ex.Message}");
                return false;
            }
#else
            return false;
#endif
        }

        /// <summary>
        /// Запрашивает разрешение на доступ к хранилищу
        /// </summary>
        public async Task<bool> RequestStoragePermissionAsync()
        {
#if ANDROID
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
                return true; // Разрешения не нужны на старых версиях Android

            try
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu) // Android 13+
                {
                    var status = await Permissions.RequestAsync<Permissions.Photos>();
                    return status == PermissionStatus.Granted;
                }
                else
                {
                    var status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                    return status == PermissionStatus.Granted;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger?.LogDebug($"[PERMISSION ERROR] Failed to request storage permission: {ex.Message}");
                return false;
            }
#else
            return false;
#endif
        }

        /// <summary>
        /// Проверяет и запрашивает разрешение, если оно не предоставлено
        /// </summary>
        public async Task<bool> EnsurePermissionAsync(string permission)
        {
            var hasPermission = await CheckPermissionAsync(permission);
            if (hasPermission)
            {
                return true;
            }

            return await RequestPermissionAsync(permission);
        }

        /// <summary>
        /// Проверяет и запрашивает разрешение на доступ к хранилищу, если оно не предоставлено
        /// </summary>
        public async Task<bool> EnsureStoragePermissionAsync()
        {
            var hasPermission = await CheckStoragePermissionAsync();
            if (hasPermission)
            {
                return true;
            }

            return await RequestStoragePermissionAsync();
        }

        /// <summary>
        /// Проверяет разрешение на отправку уведомлений (Android 13+)
        /// </summary>
        public async Task<bool> CheckNotificationPermissionAsync()
        {
#if ANDROID
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu) // Android 13+
            {
                return await CheckPermissionAsync("android.permission.POST_NOTIFICATIONS");
            }
            else
            {
                return true; // На старых версиях Android разрешение не требуется
            }
#else
            return true;
#endif
        }

        /// <summary>
        /// Запрашивает разрешение на отправку уведомлений (Android 13+)
        /// </summary>
        public async Task<bool> RequestNotificationPermissionAsync()
        {
#if ANDROID
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu) // Android 13+
            {
                try
                {
                    return await RequestPermissionAsync("android.permission.POST_NOTIFICATIONS");
                }
                catch (Exception ex)
                {
                    ServiceLocator.Logger?.LogDebug($"[PERMISSION ERROR] Failed to request notification permission: {ex.Message}");
                    return false;
                }
            }
            else
            {
                return true; // На старых версиях Android разрешение не требуется
            }
#else
            return false;
#endif
        }

        /// <summary>
        /// Проверяет и запрашивает разрешение на отправку уведомлений, если оно не предоставлено
        /// </summary>
        public async Task<bool> EnsureNotificationPermissionAsync()
        {
            var hasPermission = await CheckNotificationPermissionAsync();
            if (hasPermission)
            {
                return true;
            }

            return await RequestNotificationPermissionAsync();
        }
    }
}
