using Android.Content;
using Android.OS;
using Firebase.Messaging;
using LordaVel.Infrastructure.Base;
using LordaVel.Services;

namespace LordaVel.Platforms.Android;

/// <summary>
/// The app's Android activity: keeps the FCM token that Firebase messaging hands over, and hands the action of a push
/// notification that opened the app (extra "action", the other extras its data) to PushNotificationActionService.
/// </summary>
public class MainActivity : MauiAppCompatActivity
{
    public static string? CurrentFcmToken { get; set; }

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // A tapped push that starts the app arrives in the launching intent. An intent delivered
        // to the running activity comes through OnNewIntent, and both take the same path.
        TriggerPushAction(Intent);
    }

    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);
        TriggerPushAction(intent);
    }

    private static void TriggerPushAction(Intent? intent)
    {
        // Intents without a string "action" extra, such as an ordinary launch, are ignored.
        if (intent?.GetStringExtra("action") is not { } action) return;
        var extras = intent.Extras!;
        // Every extra except "action" becomes data, and extras that are not strings are passed as
        // "". Nothing happens when no PushNotificationActionService is registered.
        ServiceLocator.GetService<PushNotificationActionService>()?.TriggerAction(action,
            extras.KeySet().Where(key => key != "action").ToDictionary(key => key, key => extras.GetString(key) ?? ""));
    }
}

/// <summary>Firebase messaging's service: its token for this phone goes to MainActivity.</summary>
public class FirebaseService : FirebaseMessagingService
{
    /// <summary>
    /// Held in a static property, so it lasts only as long as the process.
    /// </summary>
    public override void OnNewToken(string token) => MainActivity.CurrentFcmToken = token;
}
