// Stand-in for the phone itself (the Android device and the MAUI platform head): it opens the app's window and
// receives everything the phone would show or ask (alerts, action sheets, toasts, permission requests, SMS composer,
// dialer, links, notifications, package install). Set Handler to answer; with none set, the plainest answer (null:
// cancel, deny, false) is given.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Maui.Stub;

/// <summary>What the phone shows or asks. Kind: alert, actionsheet, toast, permission, sms, dial, link, notification, install.</summary>
public sealed record PhoneRequest(string Kind, string? Title, string? Message, IReadOnlyList<string> Buttons);

public static class PhoneHost
{
    /// <summary>Answers a request with the text of the chosen button (or any text the kind expects); null = cancel/deny.</summary>
    public static Func<PhoneRequest, Task<string?>>? Handler { get; set; }

    /// <summary>Settings.Secure ANDROID_ID of this phone: LORDAVEL_ANDROID_ID, else a new one per process.</summary>
    public static string AndroidId { get; set; } = Environment.GetEnvironmentVariable("LORDAVEL_ANDROID_ID")
                                                    ?? Convert.ToHexString(Guid.NewGuid().ToByteArray(), 0, 8).ToLowerInvariant();

    /// <summary>The installed package as PackageManager reports it.</summary>
    public static string PackageName { get; set; } = "com.lordavel.app";
    public static string VersionName { get; set; } = "1.0.0";
    public static long VersionCode { get; set; } = 1;
    public static int SdkInt { get; set; } = 34;

    /// <summary>The phone's network: Internet, or None to be offline.</summary>
    public static Microsoft.Maui.Networking.NetworkAccess NetworkAccess { get; set; } = Microsoft.Maui.Networking.NetworkAccess.Internet;

    /// <summary>Android permissions the person has granted.</summary>
    internal static HashSet<string> Granted { get; } = [];

    internal static Task<string?> Ask(string kind, string? title, string? message, params string?[] buttons) =>
        Handler?.Invoke(new PhoneRequest(kind, title, message, buttons.OfType<string>().ToArray()))
        ?? Task.FromResult<string?>(null);

    /// <summary>The token that Firebase messaging gives this phone's app (null: none).</summary>
    public static string? FcmToken { get; set; } = $"fcm-{Guid.NewGuid():N}";

    static Android.App.Activity? _activity;

    /// <summary>
    /// Does the platform's part of starting, on the main thread: takes the app registered by UseMauiApp, opens its
    /// window, creates the app's activity, and Firebase messaging hands the app's messaging service its token.
    /// </summary>
    public static Window Start(MauiApp app) => MainThread.InvokeOnMainThreadAsync(() =>
    {
        var application = (Application)app.Services.GetRequiredService<IApplication>();
        var window = application.CreateWindow(null);
        Transition(() => application.OpenWindow(window));
        var types = application.GetType().Assembly.GetTypes();
        _activity = (Android.App.Activity?)Activator.CreateInstance(types.Single(t => t.IsSubclassOf(typeof(Android.App.Activity))));
        _activity!.Create(new Android.Content.Intent());
        foreach (var service in types.Where(t => t.IsSubclassOf(typeof(Firebase.Messaging.FirebaseMessagingService))))
            if (FcmToken is { } token) ((Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(service)!).OnNewToken(token);
        return Task.FromResult(window);
    }).GetAwaiter().GetResult();

    /// <summary>The person opens the app from a push notification: its data reach the activity as the intent's extras.</summary>
    public static Task OpenFromNotification(IDictionary<string, string> data) => MainThread.InvokeOnMainThreadAsync(() =>
    {
        var intent = new Android.Content.Intent();
        foreach (var (key, value) in data) intent.PutExtra(key, value);
        _activity!.NewIntent(intent);
        return Task.CompletedTask;
    });

    /// <summary>The page the person sees: the top modal page, else the top of the window's navigation.</summary>
    public static Page? VisiblePage => Visible(Application.Current?.Windows.FirstOrDefault()?.Page);

    static Page? Visible(Page? page) => page switch
    {
        null => null,
        _ when page.Navigation.ModalStack.Count > 0 => Visible(page.Navigation.ModalStack[^1]),
        Shell shell => shell.CurrentPage,
        NavigationPage navigation => navigation.CurrentPage,
        _ => page
    };

    /// <summary>Runs a change of what is shown, then sends Disappearing/Appearing when the visible page changed.</summary>
    internal static void Transition(Action change)
    {
        var before = VisiblePage;
        change();
        var after = VisiblePage;
        if (before == after) return;
        before?.SendDisappearing();
        after?.SendAppearing();
    }
}
