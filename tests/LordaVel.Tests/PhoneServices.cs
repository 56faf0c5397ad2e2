/*
 * Checks the app's phone-facing services, each resolved from the container of the app that the
 * Phone fixture started, against the shared server, prompt handler and log. The push token tests
 * follow the token that the fixture's phone gave MainActivity into a device row, then make
 * registration fail by clearing the token or pointing Config.CurrentBaseUrl at a dead port. Tests
 * that change shared static state (the token, the server address, an event subscription, logger
 * flags or TZ) restore it in finally, so later tests in the collection see it unchanged.
 */
using LordaVel;
using LordaVel.Helpers;
using LordaVel.Infrastructure.Base;
using LordaVel.Infrastructure.Base.Models;
using LordaVel.Infrastructure.Base.Services;
using LordaVel.Platforms.Android;
using LordaVel.Services;
using Maui.Stub;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;

/// <summary>Push token, push actions, notifications, permissions, logging, time zone and main thread (issue 12).</summary>
[Collection("App")]
public class PhoneServices(Phone phone)
{
    /// <summary>
    /// Resolves from the running app's container; a missing registration throws instead of
    /// returning null.
    /// </summary>
    T Service<T>() where T : notnull => phone.App.Services.GetRequiredService<T>();

    [Fact]
    public async Task PushTokenFromThePhoneReachesTheServer()
    {
        // the phone's messaging service handed its token to MainActivity when the app started
        Assert.Equal(PhoneHost.FcmToken, MainActivity.CurrentFcmToken);
        // A fresh device id registered on the server gives the token a device row of its own.
        await using var app = new NewPhone(phone);
        await app.Register("89990006401");
        await Service<FirebaseInitializationService>().RegisterCurrentFcmTokenWithRetryAsync();
        // The token the phone supplied must now be stored against this device's row.
        Assert.Equal(PhoneHost.FcmToken, await NewPhone.Db("select fcm_token from beauty.devices where code = @code", app.Device));
    }

    [Fact]
    public async Task PushTokenIsRetriedThenLeftWithoutATokenOrAServer()
    {
        var firebase = Service<FirebaseInitializationService>();
        try
        {
            phone.Log.Clear();
            MainActivity.CurrentFcmToken = null;
            // With 3 as the first argument the service logs one missing-token line per attempt, 3
            // in all, and never calls the token endpoint.
            await firebase.RegisterCurrentFcmTokenWithRetryAsync(3, 10);
            Assert.Equal(3, phone.Log.Count(line => line.Contains("[FIREBASE] No FCM token available (attempt")));
            Assert.DoesNotContain(phone.Log, line => line.Contains(Config.SetFcmTokenEndpoint));

            MainActivity.CurrentFcmToken = PhoneHost.FcmToken;
            // FreePort returns a port that was just released, so nothing listens there and every
            // attempt fails to connect.
            Config.CurrentBaseUrl = $"http://127.0.0.1:{Phone.FreePort()}";
            await firebase.RegisterCurrentFcmTokenWithRetryAsync(3, 10);
            // Lines containing Stack are left out, so that only one error line per attempt is
            // counted.
            Assert.Equal(3, phone.Log.Count(line => line.Contains("[FIREBASE TOKEN ERROR] (attempt") && !line.Contains("Stack")));
        }
        finally
        {
            // Both values are shared by the whole app, so the fixture's token and server address
            // are restored even when an assertion failed.
            MainActivity.CurrentFcmToken = PhoneHost.FcmToken;
            Config.CurrentBaseUrl = phone.Http.BaseAddress!.ToString().TrimEnd('/');
        }
    }

    [Fact]
    public async Task OpenedFromANotificationItsActionIsTriggered()
    {
        var actions = Service<PushNotificationActionService>();
        var seen = new List<PushNotificationActionEvent>();
        EventHandler<PushNotificationActionEvent> handler = (_, e) => seen.Add(e);
        actions.ActionTriggered += handler;
        try
        {
            // Only the first two actions are recognized: an unknown action name and a notification
            // with no action raise no event.
            await PhoneHost.OpenFromNotification(new Dictionary<string, string> { ["action"] = "message", ["text"] = "Привет" });
            await PhoneHost.OpenFromNotification(new Dictionary<string, string> { ["action"] = "action_b" });
            await PhoneHost.OpenFromNotification(new Dictionary<string, string> { ["action"] = "action_z" });
            await PhoneHost.OpenFromNotification(new Dictionary<string, string> { ["text"] = "no action" });
            Assert.Equal([PushAction.Message, PushAction.ActionB], seen.Select(e => e.Action));
            // The message event's data holds exactly one entry, whose value is the notification's
            // text.
            Assert.Equal("Привет", Assert.Single(seen[0].Data!).Value);
        }
        finally
        {
            // Unsubscribed so the shared service stops adding events to this test's list.
            actions.ActionTriggered -= handler;
        }
    }

    [Fact]
    public void NotificationIsShownOnThePhone()
    {
        // The notification reaches the phone's prompt handler as a request of kind notification
        // that carries the title and message.
        Service<NotificationManagerService>().SendNotification("Запись", "Завтра в 10:00", null);
        Assert.Contains(phone.Asked, q => q is { Kind: "notification", Title: "Запись", Message: "Завтра в 10:00" });
    }

    [Fact]
    public async Task PermissionsAreAskedOfThePhoneAndADenialStays()
    {
        var permissions = Service<PermissionService>();
        // NewPhone is used here only for its scripted answers: the prompts get Deny, then Allow
        // once Answers changes.
        await using var app = new NewPhone(phone) { Answers = ["Deny"] };
        Assert.False(await permissions.EnsureNotificationPermissionAsync());
        Assert.Contains(phone.Asked, q => q is { Kind: "permission", Title: "PostNotifications" });
        // The denial is remembered: the plain check also reports the permission as not granted.
        Assert.False(await permissions.CheckNotificationPermissionAsync());

        app.Answers = ["Allow"];
        Assert.True(await permissions.EnsureStoragePermissionAsync());
        // allowed once: granted from then on, and not asked again
        Assert.True(await permissions.CheckStoragePermissionAsync());
        phone.Asked.Clear();
        // Asked is cleared, so an empty queue afterwards shows the second Ensure returned without
        // prompting.
        Assert.True(await permissions.EnsureStoragePermissionAsync());
        Assert.Empty(phone.Asked);
        // on Android 13+ the media-images permission is requested as itself: allowed above, it is not asked again
        Assert.True(await permissions.RequestPermissionAsync("android.permission.READ_MEDIA_IMAGES"));
        Assert.Empty(phone.Asked);
    }

    [Fact]
    public void LoggerWritesALevelOnlyWhenItsFlagIsOn()
    {
        var logger = Service<LoggerService>();
        var levels = new (string Tag, Action<string> Write, Action<bool> Show)[]
        {
            ("[INFO]", logger.LogInformation, on => ServiceLocator.ShowInformation = on),
            ("[WARN]", logger.LogWarning, on => ServiceLocator.ShowWarning = on),
            ("[ERROR]", message => logger.LogError(message), on => ServiceLocator.ShowError = on),
            ("[DEBUG]", logger.LogDebug, on => ServiceLocator.ShowDebug = on),
            ("[CRITICAL]", message => logger.LogCritical(message), on => ServiceLocator.ShowCritical = on)
        };
        foreach (var (tag, write, show) in levels)
        {
            // A new Guid per level makes each message unique, so earlier log lines cannot satisfy
            // the assertions.
            var id = Guid.NewGuid().ToString();
            try
            {
                // The flag is turned back on in finally, so a failing write cannot leave the level
                // silenced for later tests.
                show(false);
                write("off " + id);
            }
            finally
            {
                show(true);
            }
            write("on " + id);
            Assert.DoesNotContain(phone.Log, line => line.Contains("off " + id));
            // The enabled message must be written with its level's tag at the start of the line.
            Assert.Contains(phone.Log, line => line.StartsWith(tag) && line.EndsWith("on " + id));
        }
    }

    [Fact]
    public void TimeZoneFollowsThePhonesZone()
    {
        var zones = Service<TimeZoneService>();
        var before = Environment.GetEnvironmentVariable("TZ");
        try
        {
            foreach (var id in new[] { "Asia/Tokyo", "America/New_York" })
            {
                // the phone's zone changes while the app runs: the service drops its cached zone each time
                Environment.SetEnvironmentVariable("TZ", id);
                var zone = TimeZoneInfo.FindSystemTimeZoneById(id);
                // The id, the current UTC offset and the display name must all match the zone
                // named by TZ.
                Assert.Equal(id, zones.GetCurrentTimeZoneInfo().Id);
                Assert.Equal(zone.GetUtcOffset(DateTimeOffset.UtcNow), zones.GetCurrentTimeZoneOffset());
                Assert.Equal(zone.DisplayName, zones.GetCurrentTimeZoneDisplayName());
            }
        }
        finally
        {
            // Restoring the saved value (null removes the variable) and clearing the cache keep
            // this test's zone out of later time-zone reads.
            Environment.SetEnvironmentVariable("TZ", before);
            zones.ClearTimeZoneCache();
        }
    }

    [Fact]
    public async Task WorkRunsOnTheMainThreadAndReturnsItsResult()
    {
        // Each helper returns its own number only when the work ran on the main thread and 0
        // otherwise, so running on the wrong thread shows up as a mismatch.
        Assert.Equal(1, MainThreadHelper.InvokeOnMainThread(() => MainThread.IsMainThread ? 1 : 0));
        Assert.Equal(2, await MainThreadHelper.InvokeOnMainThreadAsync(() => Task.FromResult(MainThread.IsMainThread ? 2 : 0)));
        Assert.Equal(3, await UiThreadService.RunOnUIThreadAsync(() => Task.FromResult(MainThread.IsMainThread ? 3 : 0)));
        // The work reports its thread through this TaskCompletionSource, which the test then
        // awaits.
        var ran = new TaskCompletionSource<bool>();
        UiThreadService.RunOnUIThread(() => ran.SetResult(MainThread.IsMainThread));
        Assert.True(await ran.Task);
    }
}
