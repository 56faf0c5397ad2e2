using LordaVel.Infrastructure.Base.Models;
using LordaVel.Infrastructure.Base;
using LordaVel.Services;
using System.Linq;
using Android.Content;
using Android.Provider;
using Java.Util;

namespace LordaVel
{
    public class DeviceInstallationService : IDeviceInstallationService
    {
        private readonly Context _context = Android.App.Application.Context;
        public string Token { get; set; }
        public bool NotificationsSupported => true;

        /// <summary>
        /// Возвращает уникальный идентификатор устройства Android
        /// Firebase токен используется как основное Push Token
        /// </summary>
        public string GetDeviceId()
        {
            try
            {
                // Получаем ANDROID_ID (постоянный, сбрасывается только при сбросе к заводским настройкам)
                var androidId = Settings.Secure.GetString(_context.ContentResolver, Settings.Secure.AndroidId);
                
                // An empty ANDROID_ID falls back to a random UUID, which differs on every call.
                return !string.IsNullOrEmpty(androidId) ? androidId : UUID.RandomUUID().ToString();
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger.LogError($"Error getting device ID: {ex.Message}");
                // Failures are logged, not rethrown, so callers still get a fresh random UUID.
                return UUID.RandomUUID().ToString();
            }
        }
        
        /// <summary>
        /// An explicit null tags array makes ToList throw; no arguments gives an empty list.
        /// </summary>
        public DeviceInstallation GetDeviceInstallation(params string[] tags)
        {
            var installationId = GetDeviceId();

            var deviceInstallation = new DeviceInstallation
            {
                InstallationId = installationId,
                Platform = "android",
                PushChannel = Token,
                Tags = tags.ToList()
            };

            return deviceInstallation;
        }
    }
}
