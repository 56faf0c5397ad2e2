// Stand-in for the Microsoft.Maui.Essentials device APIs that the app calls (the served package throws on plain
// net10.0): the main thread is the calling thread, storage keeps its values in memory, the device is Android, and
// links, SMS, dialer and permission requests go to PhoneHost.
using Maui.Stub;

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        public static bool IsMainThread => true;
        /// <summary>
        /// Runs the action at once on the calling thread, unlike MAUI, which queues it for the main
        /// thread and returns.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();
        public static Task InvokeOnMainThreadAsync(Action action) { action(); return Task.CompletedTask; }
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();
    }

    public enum PermissionStatus { Denied, Granted }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            /// <summary>The Android permissions this one stands for.</summary>
            internal abstract string[] AndroidNames { get; }
        }

        public class StorageWrite : BasePermission
        {
            internal override string[] AndroidNames => ["android.permission.WRITE_EXTERNAL_STORAGE"];
        }

        public class Photos : BasePermission
        {
            internal override string[] AndroidNames => ["android.permission.READ_MEDIA_IMAGES"];
        }

        public class PostNotifications : BasePermission
        {
            internal override string[] AndroidNames => ["android.permission.POST_NOTIFICATIONS"];
        }

        /// <summary>Asks the person; "Allow" grants the permission's Android permissions.</summary>
        public static async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            var names = new TPermission().AndroidNames;
            if (names.All(PhoneHost.Granted.Contains)) return PermissionStatus.Granted;
            if (await PhoneHost.Ask("permission", typeof(TPermission).Name, string.Join(", ", names), "Allow", "Deny") != "Allow")
                return PermissionStatus.Denied;
            PhoneHost.Granted.UnionWith(names);
            return PermissionStatus.Granted;
        }
    }

    public sealed class Launcher
    {
        public static Launcher Default { get; } = new();

        /// <summary>Opens the link on the phone; false unless the phone says it opened it.</summary>
        public async Task<bool> OpenAsync(string uri) => await PhoneHost.Ask("link", null, uri, "Open") == "Open";
    }
}

namespace Microsoft.Maui.ApplicationModel.Communication
{
    public class SmsMessage
    {
        public SmsMessage() { }
        public SmsMessage(string body, string recipient) => (Body, Recipients) = (body, [recipient]);

        public string? Body { get; set; }
        public List<string> Recipients { get; set; } = [];
    }

    public sealed class Sms
    {
        public static Sms Default { get; } = new();
        public bool IsComposeSupported => true;

        /// <summary>Opens the SMS composer with the message; the person sends it or not.</summary>
        public Task ComposeAsync(SmsMessage? message) =>
            PhoneHost.Ask("sms", string.Join(", ", message?.Recipients ?? []), message?.Body, "Send");
    }

    public sealed class PhoneDialer
    {
        public static PhoneDialer Default { get; } = new();
        public bool IsSupported => true;

        public void Open(string number) => _ = PhoneHost.Ask("dial", null, number, "Call");
    }
}

namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
        public override string ToString() => Name;
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { None, Internet }

    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
    }

    public sealed class Connectivity : IConnectivity
    {
        public static IConnectivity Current { get; } = new Connectivity();
        public NetworkAccess NetworkAccess => PhoneHost.NetworkAccess;
    }
}

namespace Microsoft.Maui.Storage
{
    public static class Preferences
    {
        /// <summary>The app keeps nothing in Preferences, so there is nothing to clear.</summary>
        public static void Clear() { }
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Values last only for the process, unlike MAUI SecureStorage, which keeps them encrypted
        /// on the device across runs.
        /// </summary>
        static readonly Dictionary<string, string> Values = [];

        public static Task<string?> GetAsync(string key)
        {
            lock (Values) return Task.FromResult(Values.GetValueOrDefault(key));
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Values) Values[key] = value;
            return Task.CompletedTask;
        }
    }
}
