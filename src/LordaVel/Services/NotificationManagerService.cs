using Android.App;
using Android.Content;

namespace LordaVel.Services;

/// <summary>
/// Local notifications: shown by the phone's notification manager on the app's channel, at once or, given a later
/// time, at that time (while the app runs).
/// </summary>
public class NotificationManagerService
{
    private const string ChannelId = "lordavel";
    /// <summary>
    /// Static and raised atomically, so every notification gets a new id and none replaces an
    /// earlier one.
    /// </summary>
    private static int _lastId;

    public void SendNotification(string title, string message, DateTime? notifyTime = null)
    {
        // A null notifyTime gives a null delay, and comparing null with Zero is false, so the
        // notification shows at once. A time in the past also shows at once.
        var delay = notifyTime - DateTime.Now;
        if (delay > TimeSpan.Zero)
        {
            // The wait lives only in this process, so if the process ends first the notification
            // is never shown. The recursive call passes no time, so it shows at once.
            _ = Task.Delay(delay.Value).ContinueWith(_ => SendNotification(title, message));
            return;
        }
        var context = Android.App.Application.Context;
        var manager = (NotificationManager)context.GetSystemService(Context.NotificationService)!;
        // Creating an existing channel again leaves it as it is, so it can be created on every
        // call.
        manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "LordaVel", NotificationImportance.Default));
        manager.Notify(Interlocked.Increment(ref _lastId), new Notification.Builder(context, ChannelId).SetSmallIcon(Android.Resource.Drawable.IcDialogInfo).SetContentTitle(title).SetContentText(message).Build());
    }
}
