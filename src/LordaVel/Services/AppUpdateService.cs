using Android.Content;

namespace LordaVel.Services;

/// <summary>
/// App updates: asks the server for the newest version, downloads its package (reporting the percent received; the
/// download can be cancelled) and hands it to the phone's package installer.
/// </summary>
public class AppUpdateService
{
    private readonly ApiClientService _apiClient;
    private readonly HttpClient _httpClient;
    private CancellationTokenSource? _download;
    private string? _package;

    public AppUpdateService(ApiClientService apiClient, HttpClient httpClient) => (_apiClient, _httpClient) = (apiClient, httpClient);

    public event Action<int>? DownloadProgressChanged;

    /// <summary>The server's newest version when it is newer than currentVersion, else null.</summary>
    public async Task<AppUpdateInfo?> CheckForUpdatesAsync(string currentVersion)
    {
        var response = await _apiClient.PostAsync<Models.ApiResponse<AppUpdateInfo>>(Config.AppCheckEndpoint,
            new { CurrentVersion = currentVersion, Platform = DeviceInfo.Platform.ToString() });
        // Also null when the reply has no Data.
        return response.Data is { } info && info.IsNewerThan(currentVersion) ? info : null;
    }

    /// <summary>Downloads the package at url into a file of its own; progress gets the percent received, 100 at the end.</summary>
    public async Task DownloadUpdateAsync(string url, Action<int>? progress = null)
    {
        // Each call replaces _download, so CancelDownloadAsync reaches only the latest download.
        var cancel = (_download = new CancellationTokenSource()).Token;
        var file = Path.GetTempFileName();
        try
        {
            // ResponseHeadersRead returns as soon as the headers arrive. The body is then read in
            // chunks below, so progress can be reported while it streams.
            using var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel);
            response.EnsureSuccessStatusCode();
            // Without a Content-Length, length is 0. No percentages are reported during the loop
            // then, only the final 100.
            var length = response.Content.Headers.ContentLength ?? 0;
            await using var source = await response.Content.ReadAsStreamAsync(cancel);
            await using var target = File.Create(file);
            var buffer = new byte[64 * 1024];
            long received = 0;
            var percent = -1;
            for (int read; (read = await source.ReadAsync(buffer, cancel)) > 0;)
            {
                await target.WriteAsync(buffer.AsMemory(0, read), cancel);
                received += read;
                // Reported only when the whole percent changes, not once per chunk. For a
                // 1,000,000-byte file, the first 64 KiB chunk gives 65,536 * 100 / 1,000,000 = 6.
                if (length > 0 && (int)(received * 100 / length) != percent) Report(percent = (int)(received * 100 / length), progress);
            }
            // Makes sure a closing 100 is reported, for example when the length was unknown.
            if (percent != 100) Report(100, progress);
            // Set only once the file is complete. The using for target ends with the try block, so
            // the file is closed before the catch deletes it on failure or cancellation. _package
            // then still points to the earlier download, if there was one.
            _package = file;
        }
        catch
        {
            File.Delete(file);
            throw;
        }
    }

    private void Report(int percent, Action<int>? progress)
    {
        DownloadProgressChanged?.Invoke(percent);
        progress?.Invoke(percent);
    }

    /// <summary>Hands the downloaded package to the phone's package installer, as a content URI of the app's file provider that it may read.</summary>
    public Task InstallUpdateAsync()
    {
        // The authority must name the FileProvider the app declares, here the package name plus
        // ".fileprovider".
        var file = AndroidX.Core.Content.FileProvider.GetUriForFile(Android.App.Application.Context, Android.App.Application.Context.PackageName + ".fileprovider",
            new Java.IO.File(_package ?? throw new InvalidOperationException("No update has been downloaded")));
        // NewTask is required to start an activity from the application context.
        // GrantReadUriPermission lets the installer read the content URI.
        Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView).SetDataAndType(file, "application/vnd.android.package-archive")
            .AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission));
        return Task.CompletedTask;
    }

    public Task CancelDownloadAsync()
    {
        // Cancels the token used by the read loop, so the download throws and its partial file is
        // deleted.
        _download?.Cancel();
        return Task.CompletedTask;
    }
}
