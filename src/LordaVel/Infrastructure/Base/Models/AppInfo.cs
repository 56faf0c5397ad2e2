using System.Text.Json.Serialization;

namespace LordaVel.Infrastructure.Base.Models;

/// <summary>
/// Device registration model for push notifications
/// </summary>
public class DeviceInstallation
{
    /// <summary>
    /// JSON names are fixed here, so renaming these properties does not change the payload.
    /// </summary>
    [JsonPropertyName("installationId")]
    public string? InstallationId { get; set; }

    [JsonPropertyName("platform")]
    public string Platform { get; set; } = string.Empty;

    [JsonPropertyName("pushChannel")]
    public string? PushChannel { get; set; }

    [JsonPropertyName("tags")]
    public List<string> Tags { get; set; } = new List<string>();
}

/// <summary>
/// Update information model
/// </summary>
public class AppUpdateInfo
{
    public DateTime ReleaseDate { get; set; }

    /// <summary>
    /// App version
    /// </summary>
    public string Version { get; set; } = string.Empty;

    /// <summary>
    /// Download URL for the update
    /// </summary>
    public string DownloadUrl { get; set; } = string.Empty;

    /// <summary>
    /// Description of the update
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Check if this version is greater than the current version
    /// </summary>
    public bool IsNewerThan(string currentVersion)
    {
        // An unknown current version never reports an update.
        if (string.IsNullOrEmpty(currentVersion))
            return false;

        return CompareVersions(Version, currentVersion) > 0;
    }

    /// <summary>
    /// Compare version strings
    /// </summary>
    private static int CompareVersions(string version1, string version2)
    {
        // Both strings must be dot-separated integers. An empty or non-numeric part makes
        // int.Parse throw FormatException.
        var v1Parts = version1.Split('.');
        var v2Parts = version2.Split('.');

        // A missing trailing part counts as 0, so 1.2 equals 1.2.0. Parts compare as numbers, so
        // 1.10 is newer than 1.9.
        for (int i = 0; i < Math.Max(v1Parts.Length, v2Parts.Length); i++)
        {
            var v1 = i < v1Parts.Length ? int.Parse(v1Parts[i]) : 0;
            var v2 = i < v2Parts.Length ? int.Parse(v2Parts[i]) : 0;

            var result = v1.CompareTo(v2);
            // The first differing part decides the result, and later parts are not read.
            if (result != 0)
                return result;
        }

        return 0;
    }
}
