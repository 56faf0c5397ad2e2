// Stand-in for CommunityToolkit.Maui: the builder extension and toasts (shown through PhoneHost).
using CommunityToolkit.Maui.Core;
using Maui.Stub;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// This registers nothing here, whereas the toolkit's extension sets up its services on the
        /// builder.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public sealed class Toast : IToast
    {
        string _text = "";

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short) => new Toast { _text = message };

        public Task Show(CancellationToken token = default) => PhoneHost.Ask("toast", null, _text);
    }
}
