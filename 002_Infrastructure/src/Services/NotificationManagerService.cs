using Maui.Stub;

namespace LordaVel.Services;

/// <summary>
/// Local notifications: shown by the phone (here its stand-in, PhoneHost), at notifyTime when one is given.
/// </summary>
public class NotificationManagerService
{
    public void SendNotification(string title, string message, DateTime? notifyTime = null)
    {
        var delay = notifyTime > DateTime.Now ? notifyTime.Value - DateTime.Now : TimeSpan.Zero;
        _ = Task.Delay(delay).ContinueWith(_ => PhoneHost.Ask("notification", title, message));
    }
}
