/*
 * Contract for reading version and build number, with optional forced refresh, checking for
 * updates and detecting a completed app update.
 */
using LordaVel.Infrastructure.Base;

namespace LordaVel.Services;

public interface IVersionService
{
    string GetCurrentVersion(bool forceRefresh = false);
    string GetCurrentBuildNumber(bool forceRefresh = false);
    string GetFullVersionInfo();
    Task<AppUpdateInfo?> CheckForUpdatesAsync();
    bool WasAppUpdated();
}
