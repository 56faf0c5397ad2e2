namespace LordaVel.Services;

/// <summary>
/// App updates: asks the server for the newest version. Downloading and installing the package are not written yet
/// (issue 11): those calls throw.
/// </summary>
public class AppUpdateService
{
    private readonly ApiClientService _apiClient;

    public AppUpdateService(ApiClientService apiClient) => _apiClient = apiClient;

    public event Action<int>? DownloadProgressChanged;

    /// <summary>The server's newest version when it is newer than currentVersion, else null.</summary>
    public async Task<AppUpdateInfo?> CheckForUpdatesAsync(string currentVersion)
    {
        var response = await _apiClient.PostAsync<Models.ApiResponse<AppUpdateInfo>>(Config.AppCheckEndpoint,
            new { CurrentVersion = currentVersion, Platform = DeviceInfo.Platform.ToString() });
        return response.Data is { } info && info.IsNewerThan(currentVersion) ? info : null;
    }

    public Task DownloadUpdateAsync(string url, Action<int>? progress = null) =>
        throw new NotImplementedException("Downloading an update is not written yet");

    public Task InstallUpdateAsync() => throw new NotImplementedException("Installing an update is not written yet");

    public Task CancelDownloadAsync() => throw new NotImplementedException("Downloading an update is not written yet");
}
