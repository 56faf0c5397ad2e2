// Stand-in for the Android SDK types that the app's Android code calls: the application context with its content
// resolver (ANDROID_ID), package manager (the installed version), shared preferences (kept in memory), permission
// checks and telephony, activities started (a package to view goes to the package installer), AndroidX's FileProvider,
// notifications (refused without a small icon), the platform's resources, Build.VERSION, Java's UUID and File. Values
// come from PhoneHost.
using Android.Content;
using Android.Content.PM;
using Maui.Stub;

namespace Android.App
{
    public static class Application
    {
        public static Context Context { get; } = new();
    }

    /// <summary>An activity: created with the intent that started it; a single-top one gets later intents in OnNewIntent.</summary>
    public class Activity
    {
        public Intent? Intent { get; set; }

        protected virtual void OnCreate(Android.OS.Bundle? savedInstanceState) { }
        protected virtual void OnNewIntent(Intent? intent) { }
        internal void Create(Intent intent) { Intent = intent; OnCreate(null); }
        internal void NewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
    }

    public enum NotificationImportance { Default = 3 }

    public sealed class NotificationChannel(string id, string name, NotificationImportance importance);

    public sealed class Notification
    {
        internal string? Title, Text;
        internal int SmallIcon;

        public sealed class Builder(Context context, string channelId)
        {
            readonly Notification _notification = new();

            public Builder SetSmallIcon(int icon) { _notification.SmallIcon = icon; return this; }
            public Builder SetContentTitle(string? title) { _notification.Title = title; return this; }
            public Builder SetContentText(string? text) { _notification.Text = text; return this; }
            public Notification Build() => _notification;
        }
    }

    /// <summary>Shows notifications on the phone (PhoneHost); one without a small icon is refused, as Android does.</summary>
    public sealed class NotificationManager
    {
        /// <summary>
        /// The channel is not kept, and Notify ignores the channel id. Android 8 and later does not
        /// post a notification to a channel that was never created.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }

        public void Notify(int id, Notification notification)
        {
            if (notification.SmallIcon == 0) throw new ArgumentException("Invalid notification (no valid small icon)");
            _ = PhoneHost.Ask("notification", notification.Title, notification.Text);
        }
    }
}

namespace Android
{
    /// <summary>The platform's own resources (android.R).</summary>
    public static class Resource
    {
        public static class Drawable
        {
            public const int IcDialogInfo = 17301659;
        }
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private }

    [Flags] public enum ActivityFlags { GrantReadUriPermission = 0x1, NewTask = 0x10000000 }

    public sealed class ContentResolver;

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string? value);
        void Apply();
    }

    public interface ISharedPreferences
    {
        string? GetString(string key, string? defValue);
        ISharedPreferencesEditor Edit();
    }

    sealed class SharedPreferences : ISharedPreferences
    {
        readonly Dictionary<string, string?> _values = [];

        public string? GetString(string key, string? defValue)
        {
            lock (_values) return _values.TryGetValue(key, out var value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor(SharedPreferences owner) : ISharedPreferencesEditor
        {
            readonly List<Action<Dictionary<string, string?>>> _changes = [];

            public ISharedPreferencesEditor PutString(string key, string? value) { _changes.Add(v => v[key] = value); return this; }

            public void Apply()
            {
                lock (owner._values) _changes.ForEach(change => change(owner._values));
            }
        }
    }

    public sealed class Context
    {
        public const string TelephonyService = "phone";
        public const string NotificationService = "notification";
        readonly Android.App.NotificationManager _notifications = new();
        readonly Dictionary<string, SharedPreferences> _preferences = [];

        public string PackageName => PhoneHost.PackageName;
        public PackageManager PackageManager { get; } = new();
        public ContentResolver ContentResolver { get; } = new();

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (_preferences) return _preferences.TryGetValue(name, out var p) ? p : _preferences[name] = new SharedPreferences();
        }

        public Permission CheckSelfPermission(string permission) =>
            PhoneHost.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        public object? GetSystemService(string name) => name switch
        {
            TelephonyService => new Android.Telephony.TelephonyManager(),
            NotificationService => _notifications,
            _ => null
        };

        /// <summary>
        /// The phone opens the intent: a package to view goes to its package installer (PhoneHost "install", with the file
        /// it reads: only a content URI that the intent grants it). A file URI may not leave the app since Android 7.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (intent.Data is { Scheme: "file" } && PhoneHost.SdkInt >= 24)
                throw new InvalidOperationException($"FileUriExposedException: file://{intent.Data.Path} exposed beyond app through Intent.getData()");
            // Any other intent does nothing here. On Android, an intent that no activity handles
            // throws ActivityNotFoundException.
            if (intent is { Action: Intent.ActionView, Type: "application/vnd.android.package-archive" })
                _ = PhoneHost.Ask("install", null, intent is { Data.Scheme: "content" } && intent.Flags.HasFlag(ActivityFlags.GrantReadUriPermission)
                    ? intent.Data.Path : null, "Install");
        }
    }

    public sealed class Intent(string? action = null)
    {
        public const string ActionView = "android.intent.action.VIEW";
        public string? Action => action;
        public Android.Net.Uri? Data { get; private set; }
        public string? Type { get; private set; }
        public Android.OS.Bundle? Extras { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri? data, string? type) { (Data, Type) = (data, type); return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string? value) { (Extras ??= new()).PutString(name, value); return this; }
        public string? GetStringExtra(string name) => Extras?.GetString(name);
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public sealed class PackageInfo
    {
        public string? VersionName { get; init; }
        public long LongVersionCode { get; init; }
        [Obsolete("Use LongVersionCode")] public int VersionCode => (int)LongVersionCode;
    }

    public sealed class PackageManager
    {
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            packageName == PhoneHost.PackageName
                ? new PackageInfo { VersionName = PhoneHost.VersionName, LongVersionCode = PhoneHost.VersionCode }
                : throw new InvalidOperationException($"NameNotFoundException: {packageName}");
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string? GetString(ContentResolver? resolver, string name) => name == AndroidId ? PhoneHost.AndroidId : null;
        }
    }
}

namespace Android.OS
{
    public sealed class Bundle
    {
        readonly Dictionary<string, string?> _values = [];

        public void PutString(string key, string? value) => _values[key] = value;
        public string? GetString(string key) => _values.GetValueOrDefault(key);
        public ICollection<string> KeySet() => _values.Keys;
    }

    public enum BuildVersionCodes { M = 23, P = 28, Tiramisu = 33 }

    public static class Build
    {
        /// <summary>Apps have no access to the serial number since Android 8.</summary>
        public static string Serial => "unknown";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)PhoneHost.SdkInt;
        }
    }
}

namespace Android.Telephony
{
    /// <summary>IMEI and MEID are not given to apps since Android 10.</summary>
    public sealed class TelephonyManager
    {
        /// <summary>
        /// Null at every PhoneHost.SdkInt. Before Android 10, an app holding the phone-state
        /// permission gets the identifier.
        /// </summary>
        public string? Imei => null;
        public string? Meid => null;
    }
}

namespace Android.Net
{
    /// <summary>A file URI, or a content URI of the app's FileProvider (its Path is then the file the provider opens).</summary>
    public sealed class Uri
    {
        public string? Scheme { get; internal init; }
        public string? Path { get; internal init; }

        public static Uri FromFile(Java.IO.File file) => new() { Scheme = "file", Path = file.Path };
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>The app's file provider (declared in its manifest) hands its files to other apps as content URIs.</summary>
    public static class FileProvider
    {
        /// <summary>
        /// The authority is ignored and any path is accepted here. AndroidX throws
        /// IllegalArgumentException for a file outside the provider's configured paths.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file) =>
            new() { Scheme = "content", Path = file.Path };
    }
}

namespace Java.IO
{
    public sealed class File(string path)
    {
        public string Path => path;
    }
}

namespace Java.Util
{
    public sealed class UUID
    {
        readonly Guid _value = Guid.NewGuid();

        public static UUID RandomUUID() => new();
        public override string ToString() => _value.ToString();
    }
}

namespace Firebase.Messaging
{
    /// <summary>Firebase messaging's part in the app: the phone hands it this phone's token (PhoneHost.FcmToken).</summary>
    public class FirebaseMessagingService
    {
        public virtual void OnNewToken(string token) { }
    }
}

namespace Microsoft.Maui
{
    /// <summary>The activity that hosts a MAUI app.</summary>
    public class MauiAppCompatActivity : Android.App.Activity;
}
