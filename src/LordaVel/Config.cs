namespace LordaVel;

/// <summary>
/// The server's address and the endpoints that are named in more than one place.
/// </summary>
public static class Config
{
    /// <summary>The server: the setting LORDAVEL_URL, by default http://127.0.0.1:5080.</summary>
    public static string CurrentBaseUrl { get; set; } =
        Environment.GetEnvironmentVariable("LORDAVEL_URL") ?? "http://127.0.0.1:5080";

    /// <summary>
    /// Paths start with a slash; the default base URL has no trailing slash.
    /// </summary>
    public const string SetFcmTokenEndpoint = "/api/device/set/fcmtoken";
    public const string AppCheckEndpoint = "/api/appupdate/check";
    public const string AppUpdateEndpoint = "/api/appupdate/download";
}
