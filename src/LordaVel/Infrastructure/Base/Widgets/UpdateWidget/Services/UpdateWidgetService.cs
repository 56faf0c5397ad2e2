using LordaVel.Infrastructure.Base.Widgets.UpdateWidget.State;
using LordaVel.Services;
using System.Diagnostics;
using System.Threading.Tasks;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget.Services
{
    /// <summary>
    /// Service responsible for update checking and version validation logic
    /// </summary>
    public class UpdateWidgetService : IUpdateWidgetService
    {
        /// <summary>
        /// Null until Initialize or UpdateServices runs. Every check hides the widget while either
        /// service is missing.
        /// </summary>
        private AppUpdateService? _appUpdateService;
        private IVersionService? _versionService;
        private readonly UpdateStateManager _stateManager;
        /// <summary>
        /// Set when an installed update is detected. The next CheckForUpdatesAsync consumes it and
        /// skips one server check.
        /// </summary>
        private bool _appJustUpdated = false;

        public UpdateWidgetService(UpdateStateManager stateManager)
        {
            _stateManager = stateManager;
        }

        /// <summary>
        /// Initializes the service with required dependencies
        /// </summary>
        public void Initialize(AppUpdateService appUpdateService, IVersionService versionService)
        {
            // If versionService is null, the update service has already been replaced when the
            // exception is thrown.
            _appUpdateService = appUpdateService ?? throw new ArgumentNullException(nameof(appUpdateService));
            _versionService = versionService ?? throw new ArgumentNullException(nameof(versionService));
        }

        /// <summary>
        /// Updates services if they weren't available during initialization
        /// </summary>
        public void UpdateServices(AppUpdateService appUpdateService, IVersionService versionService)
        {
            // Same rules as Initialize.
            _appUpdateService = appUpdateService ?? throw new ArgumentNullException(nameof(appUpdateService));
            _versionService = versionService ?? throw new ArgumentNullException(nameof(versionService));
        }

        /// <summary>
        /// Initializes the widget and starts update checking
        /// </summary>
        public async Task InitializeWidgetAsync()
        {
            // Runs the same sequence as ReinitializeWidgetAsync.
            await LoadData();
        }

        /// <summary>
        /// Reinitializes the widget when returning from background
        /// </summary>
        public async Task ReinitializeWidgetAsync()
        {
            try
            {
                ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ReinitializeWidgetAsync called");

                var servicesInitialized = _appUpdateService != null && _versionService != null;
                if (!servicesInitialized)
                {
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ❌ Services not available during reinitialization");
                    _stateManager.IsVisible = false;
                    return;
                }

                // Force refresh version info first
                ForceRefreshVersionInfo();

                // Check for any pending update completion before running update check
                await CheckForAppUpdateCompletionAsync();

                // Now check for updates - IsVisible will be set inside CheckForUpdatesAsync
                await CheckForUpdatesAsync();
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] ❌ Error in ReinitializeWidgetAsync: {ex.Message}");
            }
        }

        /// <summary>
        /// Checks for available updates via AppUpdateService and validates the result
        /// </summary>
        public async Task CheckForUpdatesAsync()
        {
            try
            {
                ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] === COMPREHENSIVE UPDATE CHECK ===");
                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] App just updated flag: {_appJustUpdated}");


                // Check if app was just updated - if so, skip update check to avoid immediate re-showing
                if (_appJustUpdated)
                {
                    // Reached on the check right after CheckForAppUpdateCompletionAsync saw an
                    // update. Clearing the flag limits the skip to one check.
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ⏳ App was just updated - skipping update check for this launch");
                    _stateManager.IsVisible = false;
                    _appJustUpdated = false; // Reset for next launch
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] 🔄 App just updated flag reset to false");
                    return; // Widget will check again on next launch
                }

                // Validate services are properly initialized
                if (_versionService == null || _appUpdateService == null)
                {
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ⚠️ Services not initialized, skipping update check");
                    _stateManager.IsVisible = false;
                    return;
                }

                // Force refresh version info first to ensure we have current version
                ForceRefreshVersionInfo();
                // Read after the cache refresh. The same string is used for the server query, the
                // validation and the comparison.
                var currentVersionString = _versionService.GetCurrentVersion(forceRefresh: true);
                
                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] Current installed version: {currentVersionString}");

                // Check for updates
                var updateInfo = await _appUpdateService.CheckForUpdatesAsync(currentVersionString);

                if (updateInfo != null)
                {
                    ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] Server response - Version: {updateInfo.Version}, Build: {updateInfo.BuildNumber}");

                    // Validate the update information before showing
                    var isValidUpdate = new UpdateValidator().ValidateUpdateInfo(updateInfo, currentVersionString);
                    
                    // Shown only when UpdateValidator accepts the update and it is newer. An equal
                    // or older version, or an invalid newer one, hides the widget.
                    if (isValidUpdate && updateInfo.IsNewerThan(currentVersionString))
                    {
                        ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ✅ Valid update available - showing widget");
                        _stateManager.SetUpdateAvailableState(updateInfo);
                    }
                    else if (!updateInfo.IsNewerThan(currentVersionString))
                    {
                        ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] ✅ Current version ({currentVersionString}) is up to date with server version ({updateInfo.Version}) - hiding widget");
                        _stateManager.IsVisible = false;
                    }
                    else
                    {
                        ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ❌ Invalid update - hiding widget");
                        _stateManager.IsVisible = false;
                    }
                }
                else
                {
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ✅ No updates available from server");
                    _stateManager.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] ❌ Error in update check: {ex.Message}");
                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] ❌ Stack trace: {ex.StackTrace}");

                // Any failure hides the widget; errors are only logged at debug level.
                _stateManager.IsVisible = false;
            }
        }

        /// <summary>
        /// Forces refresh of version info cache - useful after app updates
        /// </summary>
        public void ForceRefreshVersionInfo()
        {
            // Only AndroidVersionService is refreshed; any other implementation is left alone.
            if (_versionService is AndroidVersionService androidService)
            {
                androidService.ForceRefreshVersionInfo();
            }
        }

        /// <summary>
        /// Enhanced app update completion check that ensures proper version refresh
        /// </summary>
        public async Task CheckForAppUpdateCompletionAsync()
        {
            try
            {
                ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] === Checking if app was updated after installation ===");
                
                if (_versionService == null)
                {
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ⚠️ Version service not initialized, skipping update completion check");
                    return;
                }

                // Stays false off Android, so a completed update is detected only there.
                var wasAppUpdated = false;
                
                // For Android, check if we have an updated application
                if (_versionService is AndroidVersionService androidService)
                {
                    wasAppUpdated = androidService.WasAppUpdated();
                }

                // Get current version (this will force refresh as well)
                var currentVersion = _versionService.GetCurrentVersion(forceRefresh: true);
                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] Current version after update check: {currentVersion}");

                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] Was app updated: {wasAppUpdated}");

                if (wasAppUpdated)
                {
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ✅ App was successfully updated - hiding widget completely");
                    
                    // Force hide the widget completely when app is updated
                    _stateManager.IsVisible = false;
                    // Resetting all states and setting the flag makes the CheckForUpdatesAsync
                    // that follows in the same pass skip the server once.
                    _stateManager.ResetAllStates();
                    
                    // Mark that app was just updated to prevent immediate re-check
                    _appJustUpdated = true;
                }
                else
                {
                    // Nothing changes here; CheckForUpdatesAsync decides visibility.
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ⚠️ App version unchanged - widget state unchanged");
                    // Don't change widget state - let the normal update check handle it
                }

                ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] Update completion check finished");
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] ❌ Error in update completion check: {ex.Message}");
                // The caller still runs CheckForUpdatesAsync afterwards, which can show the widget
                // again.
                _stateManager.IsVisible = false;
            }
        }

        /// <summary>
        /// The completion check runs before the update check, so an update that was just installed
        /// is not offered again. Both catch their own errors.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] LoadData called");

                var servicesInitialized = _appUpdateService != null && _versionService != null;
                if (!servicesInitialized)
                {
                    ServiceLocator.Logger?.LogDebug("[UPDATE WIDGET] ❌ Services not available, widget will remain hidden");
                    _stateManager.IsVisible = false;
                    return;
                }

                // Force refresh version info first
                ForceRefreshVersionInfo();

                // Check for any pending update completion before running update check
                await CheckForAppUpdateCompletionAsync();

                // Now check for updates - IsVisible will be set inside CheckForUpdatesAsync
                await CheckForUpdatesAsync();
            }
            catch (Exception ex)
            {
                ServiceLocator.Logger?.LogDebug($"[UPDATE WIDGET] ❌ Error in LoadData: {ex.Message}");
            }
        }

        /// <summary>
        /// Validates update information to ensure it's legitimate and safe to show
        /// </summary>
        private bool ValidateUpdateInfo(AppUpdateInfo updateInfo, string currentVersion)
        {
            try
            {
                // Validate basic fields
                if (string.IsNullOrEmpty(updateInfo?.Version))
                {
                    return false;
                }

                // Validate version format
                if (!IsValidVersionFormat(updateInfo.Version))
                {
                    return false;
                }

                // Validate build number
                if (updateInfo.BuildNumber <= 0)
                {
                    return false;
                }

                // Validate release date is not too far in the future
                if (updateInfo.ReleaseDate > DateTime.Now.AddDays(7))
                {
                    return false;
                }

                // Ensure we're not showing the same version as current
                if (string.Equals(updateInfo.Version, currentVersion, StringComparison.Ordinal))
                {
                    return false;
                }


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates version string format (basic semantic versioning check)
        /// </summary>
        private bool IsValidVersionFormat(string version)
        {
            if (string.IsNullOrEmpty(version))
                return false;

            // Basic validation - should contain numbers and dots
            var parts = version.Split('.');
            if (parts.Length < 2 || parts.Length > 4)
                return false;

            // Each part should be parseable as an integer
            foreach (var part in parts)
            {
                if (!int.TryParse(part, out _))
                    return false;
            }

            return true;
        }
    }
}
