using LordaVel.Services;
using Android.Content;
using Android.App;
using Android.Content.PM;
using Android.OS;
using LordaVel.Infrastructure.Base;

namespace LordaVel
{
    /// <summary>
    /// Специализированный сервис версии для Android, использующий SharedPreferences
    /// для надежного определения обновления приложения
    /// </summary>
    public class AndroidVersionService : IVersionService
    {
        private readonly AppUpdateService _appUpdateService;
        
        // Кэшированные значения
        private string _cachedVersion = null;
        private string _cachedBuildNumber = null;
        /// <summary>
        /// Shared by the version and build-number caches: stamping either one renews the one-minute
        /// window of both.
        /// </summary>
        private DateTime _lastVersionCheck = DateTime.MinValue;
        private string _lastKnownInstalledVersion = null;
        
        public AndroidVersionService(AppUpdateService appUpdateService)
        {
            _appUpdateService = appUpdateService;
        }
        
        /// <summary>
        /// Получает текущую версию приложения из Android PackageManager 
        /// </summary>
        public string GetCurrentVersion(bool forceRefresh = false)
        {
            // Принудительный сброс кэша если запрошено
            if (forceRefresh)
            {
                _cachedVersion = null;
                _lastVersionCheck = DateTime.MinValue;
                // A forced refresh also forgets the stored installed version until Initialize or
                // WasAppUpdated reloads it from SharedPreferences.
                _lastKnownInstalledVersion = null;
            }
            // Автоматический сброс кэша каждую минуту для предотвращения старых значений
            else if (_cachedVersion == null || (DateTime.Now - _lastVersionCheck).TotalMinutes >= 1)
            {
                // Reached when nothing is cached or the cached value is a minute old or more, so
                // the read below always goes to PackageManager.
                _cachedVersion = null;
                _lastVersionCheck = DateTime.MinValue;
            }
            
            // Если версия уже закеширована, возвращаем её
            if (_cachedVersion != null)
            {
                return _cachedVersion;
            }
            
            // Получаем версию из PackageManager
            string version = GetActualPackageVersion();
            
            // Кэшируем результат
            _cachedVersion = version;
            // Starts a new one-minute window in which repeated calls return this value without
            // asking PackageManager.
            _lastVersionCheck = DateTime.Now;
            
            return version;
        }
        
        /// <summary>
        /// Получает текущую версию приложения без кеширования для проверки обновлений
        /// </summary>
        public string GetCurrentVersionNoCache()
        {
            // Получаем версию из PackageManager напрямую без кеширования
            return GetActualPackageVersion();
        }
        
        /// <summary>
        /// Получает актуальную версию из Android PackageManager
        /// </summary>
        private string GetActualPackageVersion()
        {
            // Never returns null: an exception, a null package or an empty VersionName falls back
            // to the assembly version, and that falls back to "1.0.0".
            try
            {
                // Получаем версию приложения из PackageManager
                var context = Android.App.Application.Context;
                var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                
                if (packageInfo != null && !string.IsNullOrEmpty(packageInfo.VersionName))
                {
                    return packageInfo.VersionName;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger.LogError($"[VERSION ERROR] Failed to get Android package version: {ex.Message}");
            }
            
            // Fallback на версию из сборки
            return GetAssemblyVersion();
        }
        
        /// <summary>
        /// Возвращает номер сборки Android из PackageManager
        /// </summary>
        public string GetCurrentBuildNumber(bool forceRefresh = false)
        {
            // The build number is dropped when forced, when missing, or when a minute has passed
            // since either cache was last stamped.
            if ((forceRefresh || _cachedBuildNumber == null) || (DateTime.Now - _lastVersionCheck).TotalMinutes >= 1)
            {
                _cachedBuildNumber = null;
            }

            if (_cachedBuildNumber != null)
                return _cachedBuildNumber;

            try
            {
                var context = Android.App.Application.Context;
                var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

                if (packageInfo != null)
                {
                    long versionCode;

                    // Android 9+ (API 28+) использует LongVersionCode
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                    {
                        // From API 28 the long code is read; older releases expose only the 32-bit
                        // VersionCode, which the else branch reads.
                        versionCode = packageInfo.LongVersionCode;
                    }
                    else
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        versionCode = packageInfo.VersionCode;
#pragma warning restore CS0618
                    }

                    _cachedBuildNumber = versionCode.ToString();
                    // This stamp is shared, so it also extends the cached version's lifetime.
                    _lastVersionCheck = DateTime.Now;
                    return _cachedBuildNumber;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger.LogError($"[VERSION ERROR] Failed to get Android package build number: {ex.Message}");
                return GetAssemblyBuildNumber();
            }

            // Reached only when PackageManager returned no package info without throwing.
            return GetAssemblyBuildNumber();
        }
        
        /// <summary>
        /// Возвращает строку с версией и номером сборки
        /// </summary>
        public string GetFullVersionInfo()
        {
            var version = GetCurrentVersion();
            var build = GetCurrentBuildNumber();

            // For example "v1.2.3 (Build: 45)".
            return $"v{version} (Build: {build})";
        }

        /// <summary>
        /// Полностью сбрасывает кэш версии
        /// </summary>
        public void ClearVersionCache()
        {
            _cachedVersion = null;
            _cachedBuildNumber = null;
            _lastVersionCheck = DateTime.MinValue;
        }

        /// <summary>
        /// Принудительно обновляет всю информацию о версии
        /// </summary>
        public void ForceRefreshVersionInfo()
        {
            ClearVersionCache();
            // ClearVersionCache keeps the stored installed version; this also drops it.
            _lastKnownInstalledVersion = null;
        }

        /// <summary>
        /// Инициализирует сервис версий, загружая данные о последней версии
        /// </summary>
        public void Initialize()
        {
            ClearVersionCache();
            // Loads the version saved at the last detected install so the next WasAppUpdated call
            // can compare against it.
            LoadLastKnownInstalledVersion();
        }

        /// <summary>
        /// Загружает последнюю известную установленную версию из SharedPreferences
        /// </summary>
        private void LoadLastKnownInstalledVersion()
        {
            try
            {
                var context = Android.App.Application.Context;
                var prefs = context.GetSharedPreferences("AppVersionPrefs", FileCreationMode.Private);
                // Null when the key was never written, which WasAppUpdated treats as a first
                // launch.
                _lastKnownInstalledVersion = prefs.GetString("LastInstalledVersion", null);
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger.LogError($"[VERSION] Error loading last known version: {ex.Message}");
            }
        }

        /// <summary>
        /// Сохраняет последнюю известную установленную версию в SharedPreferences
        /// </summary>
        private void SaveLastKnownInstalledVersion(string version)
        {
            try
            {
                var context = Android.App.Application.Context;
                var prefs = context.GetSharedPreferences("AppVersionPrefs", FileCreationMode.Private);
                var editor = prefs.Edit();
                editor.PutString("LastInstalledVersion", version);
                // Apply writes to disk asynchronously; the field is set afterwards, and only when
                // nothing above threw.
                editor.Apply();
                _lastKnownInstalledVersion = version;
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger.LogError($"[VERSION] Error saving last known version: {ex.Message}");
            }
        }

        /// <summary>
        /// Проверяет наличие обновлений с использованием Android-специфичного метода определения версии
        /// </summary>
        public async Task<AppUpdateInfo> CheckForUpdatesAsync()
        {
            // Returns the server's info only when it is newer than the installed version; null
            // when the server sends nothing, the version is not newer, or anything throws.
            try
            {
                // Принудительно очищаем кэш версии перед проверкой обновлений
                ClearVersionCache();

                // Получаем текущую версию и проверяем сразу с сервером
                var currentAppVersion = GetCurrentVersion(forceRefresh: true);
                ServiceLocator.Logger.LogDebug($"[UPDATE DEBUG] Current app version (from package): {currentAppVersion}");

                // Проверяем, было ли приложение обновлено с последнего запуска
                var wasUpdated = WasAppUpdated();
                // WasAppUpdated saves the current version, so within this process it reports an
                // update only once.
                if (wasUpdated)
                {
                    ServiceLocator.Logger.LogDebug("[UPDATE DEBUG] App was just updated, forcing version refresh");
                    // После обновления очищаем кэш еще раз для получения свежей версии
                    currentAppVersion = GetCurrentVersion(forceRefresh: true);
                    ServiceLocator.Logger.LogDebug($"[UPDATE DEBUG] Refreshed current app version: {currentAppVersion}");
                }

                // Еще раз проверяем актуальную версию без кэширования
                currentAppVersion = GetCurrentVersionNoCache();
                ServiceLocator.Logger.LogDebug($"[UPDATE DEBUG] Final current app version (no cache): {currentAppVersion}");

                // The version sent is an uncached PackageManager read, or the assembly fallback.
                var updateInfo = await _appUpdateService.CheckForUpdatesAsync(currentAppVersion);
                if (updateInfo == null)
                {
                    ServiceLocator.Logger.LogDebug("[UPDATE DEBUG] No update info received from server");
                    return null;
                }

                ServiceLocator.Logger.LogDebug($"[UPDATE DEBUG] Server version: {updateInfo.Version}");
                ServiceLocator.Logger.LogDebug($"[UPDATE DEBUG] Download URL: {updateInfo.DownloadUrl}");

                var isNewer = updateInfo.IsNewerThan(currentAppVersion);
                ServiceLocator.Logger.LogDebug($"[UPDATE DEBUG] Is newer than current? {isNewer}");
                ServiceLocator.Logger.LogDebug($"[UPDATE DEBUG] Version comparison: {updateInfo.Version} > {currentAppVersion} = {isNewer}");

                return isNewer ? updateInfo : null;
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger.LogError($"Error checking for updates: {ex.Message}");
                ServiceLocator.Logger.LogError($"Full exception: {ex}");
                return null;
            }
        }
        
        /// <summary>
        /// Резервный метод получения версии из сборки
        /// </summary>
        private string GetAssemblyVersion()
        {
            try
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                var name = assembly.GetName();
                return name.Version?.ToString() ?? "1.0.0";
            }
            catch
            {
                return "1.0.0"; // Безопасное значение по умолчанию
            }
        }
        
        /// <summary>
        /// Резервный метод получения номера сборки из сборки
        /// </summary>
        private string GetAssemblyBuildNumber()
        {
            try
            {
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                var version = assembly.GetName().Version;
                return version?.Build.ToString() ?? "0";
            }
            catch
            {
                return "0"; // Безопасное значение по умолчанию
            }
        }
        
        /// <summary>
        /// Проверяет, было ли приложение обновлено, сравнивая текущую версию с последней сохраненной.
        /// </summary>
        public bool WasAppUpdated()
        {
            // Returns true once per change of the package version, because the new version is
            // saved before returning; errors give false.
            try
            {
                // Принудительно очищаем кэш перед проверкой, чтобы получить актуальную версию.
                ClearVersionCache();
                // Read before the stored value is loaded; GetActualPackageVersion never touches
                // the cache.
                var currentPackageVersion = GetActualPackageVersion();

                // Загружаем последнюю сохраненную версию из SharedPreferences.
                LoadLastKnownInstalledVersion();

                // Если нет сохраненной версии, это первый запуск. Сохраняем текущую версию.
                if (string.IsNullOrEmpty(_lastKnownInstalledVersion))
                {
                    // A first launch only records the version and reports no update.
                    SaveLastKnownInstalledVersion(currentPackageVersion);
                    // Считаем это не обновлением, а первой установкой.
                    return false;
                }

                // КЛЮЧЕВАЯ ЛОГИКА: Сравниваем текущую версию из пакета с сохраненной версией.
                // Если они отличаются, значит, приложение было обновлено.
                bool wasUpdated = !string.Equals(_lastKnownInstalledVersion, currentPackageVersion, StringComparison.Ordinal);

                if (wasUpdated)
                {
                    // Сохраняем новую версию немедленно. Это же и является "потреблением" события.
                    SaveLastKnownInstalledVersion(currentPackageVersion);
                    
                    // На всякий случай сбрасываем кэш версии в памяти, чтобы следующие вызовы были актуальными.
                    _cachedVersion = null;
                    _lastVersionCheck = DateTime.MinValue;
                    // This also clears the in-memory installed version just saved; the next call
                    // reloads it from SharedPreferences.
                    ForceRefreshVersionInfo();
                    
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger.LogError($"[VERSION] ❌ Error checking if app was updated: {ex.Message}");
                ServiceLocator.Logger.LogError($"[VERSION] ❌ Stack trace: {ex.StackTrace}");
                return false;
            }
        }
    }
}
