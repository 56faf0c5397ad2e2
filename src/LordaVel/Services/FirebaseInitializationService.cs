/*
 * Registers the device's Firebase Cloud Messaging token with the backend once per process.
 * InitializeAsync claims a static flag under a lock, asks the permission service for notification
 * permission, and then runs the token registration loop whatever the answer. The token is read
 * from a static property on MainActivity. A missing token or a failed POST is logged and retried
 * after a fixed delay, and most errors are logged rather than thrown.
 */
using Android.App;
using LordaVel.Platforms.Android;
using Beauty;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace LordaVel.Services
{
    public class FirebaseInitializationService
    {
        /// <summary>
        /// Static, like _isInitialized, so the once-only guard spans every instance of this
        /// service.
        /// </summary>
        private static readonly Lock InitLock = new();
        private readonly PermissionService _permissionService;
        private readonly ApiClientService _httpClientService;
        private readonly LoggerService _loggerService;
        private static bool _isInitialized;

        public FirebaseInitializationService(
            PermissionService permissionService,
            ApiClientService httpClientService,
            LoggerService loggerService)
        {
            _permissionService = permissionService;
            _httpClientService = httpClientService;
            _loggerService = loggerService;
        }

        public async Task InitializeAsync()
        {
            _loggerService.LogDebug("[FIREBASE] FirebaseInitializationService.InitializeAsync() called");

            using (InitLock.EnterScope())
            {
                // The flag is set before any work runs, so if permission or registration later
                // fails, further InitializeAsync calls still skip.
                if (_isInitialized)
                {
                    _loggerService.LogDebug("[FIREBASE] Firebase already initialized, skipping...");
                    return;
                }
                _isInitialized = true;
            }

            try
            {
                _loggerService.LogDebug("[FIREBASE] Requesting notification permission...");
                // The returned permission result is not checked, so registration proceeds either
                // way.
                await EnsureNotificationPermissionAsync();

                _loggerService.LogDebug("[FIREBASE] Registering FCM token with retry logic...");
                await RegisterCurrentFcmTokenWithRetryAsync(3, 2000);
            }
            catch (Exception ex)
            {
                _loggerService.LogError($"[FIREBASE INIT ERROR] {ex.Message}");
            }
        }

        private async Task<bool> EnsureNotificationPermissionAsync()
        {
            try
            {
                var hasPermission = await _permissionService.EnsureNotificationPermissionAsync();
                _loggerService.LogDebug($"[FIREBASE] {(hasPermission ? "Notification permission granted" : "Notification permission denied")}");
                return hasPermission;
            }
            catch (Exception ex)
            {
                _loggerService.LogError($"[FIREBASE PERMISSION ERROR] {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Runs at most maxRetries attempts and stops at the first successful POST. With the
        /// defaults 3 and 2000, a token that never appears costs attempts 1 and 2 plus two 2-second
        /// waits, and attempt 3 then breaks out without waiting. A maxRetries of 0 or less skips
        /// the loop.
        /// </summary>
        public async Task RegisterCurrentFcmTokenWithRetryAsync(int maxRetries = 3, int delayMs = 2000)
        {
            int attempt = 0;
            bool success = false;

            while (attempt < maxRetries && !success)
            {
                attempt++;

                try
                {
                    string? token = await GetCurrentFcmTokenAsync();

                    // With no token yet, the loop waits and retries, except on the last attempt,
                    // where it ends at once.
                    if (string.IsNullOrEmpty(token))
                    {
                        _loggerService.LogDebug($"[FIREBASE] No FCM token available (attempt {attempt}/{maxRetries})");

                        if (attempt < maxRetries)
                        {
                            await Task.Delay(delayMs);
                            continue;
                        }
                        break;
                    }

                    var deviceTokenDto = new Mobile_Device_SetFcmToken_Model { FcmToken = token };

                    try
                    {
                        await _httpClientService.PostAsync<object>(
                            Config.SetFcmTokenEndpoint,
                            deviceTokenDto,
                            default,
                            true);

                        // Reached only when the POST completed without throwing; this is the only
                        // path that sets success.
                        _loggerService.LogDebug("[FIREBASE] Token successfully registered with backend");
                        success = true;
                    }
                    catch (HttpRequestException ex)
                    {
                        // HTTP failures and other exceptions are handled alike: the error is
                        // logged, then the loop waits unless this was the final attempt.
                        await HandleTokenRegistrationErrorAsync(ex, attempt, maxRetries);

                        if (attempt < maxRetries)
                        {
                            await Task.Delay(delayMs);
                        }
                    }
                    catch (Exception ex)
                    {
                        await HandleTokenRegistrationErrorAsync(ex, attempt, maxRetries);

                        if (attempt < maxRetries)
                        {
                            await Task.Delay(delayMs);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches anything thrown outside the POST, such as while fetching the token,
                    // and applies the same log-and-wait handling.
                    await HandleTokenRegistrationErrorAsync(ex, attempt, maxRetries);

                    if (attempt < maxRetries)
                    {
                        await Task.Delay(delayMs);
                    }
                }
            }
        }

        /// <summary>
        /// Only writes the message and stack trace through the logger; it has no awaits and
        /// completes synchronously.
        /// </summary>
        private async Task HandleTokenRegistrationErrorAsync(Exception exception, int attempt, int maxRetries)
        {
            _loggerService.LogError($"[FIREBASE TOKEN ERROR] (attempt {attempt}/{maxRetries}): {exception.Message}");
            _loggerService.LogError($"[FIREBASE TOKEN ERROR] Stack trace: {exception.StackTrace}");
        }

        private async Task<string?> GetCurrentFcmTokenAsync()
        {
            try
            {
                // The token is whatever MainActivity last stored in its static property. Null
                // means none is available yet, which the retry loop treats as a reason to wait.
                if (MainActivity.CurrentFcmToken != null)
                {
                    _loggerService.LogDebug("[FIREBASE] Retrieved FCM token from static property");
                    return MainActivity.CurrentFcmToken;
                }
                _loggerService.LogDebug("[FIREBASE] No FCM token available in static property");
                return null;
            }
            catch (Exception ex)
            {
                _loggerService.LogError($"[FIREBASE TOKEN ERROR] {ex.Message}");
                return null;
            }
        }
    }
}
