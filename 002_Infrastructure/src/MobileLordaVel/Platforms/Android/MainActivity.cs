namespace LordaVel.Platforms.Android;

/// <summary>
/// The Android activity's part that the app reads: the FCM token that Firebase messaging hands over (none without Firebase).
/// </summary>
public class MainActivity
{
    public static string? CurrentFcmToken { get; set; }
}
