using Android.App;
using Android.Content;

namespace LordaVel.Services;

/// <summary>
/// Local notifications: shown by the phone's notification manager on the app's channel.
/// </summary>
public class NotificationManagerService
{
    private const string ChannelId = "lordavel";
    private static int _lastId;

    public void SendNotification(string title, string message, DateTime? notifyTime = null)
    {
        var context = Android.App.Application.Context;
        var manager = (NotificationManager)context.GetSystemService(Context.NotificationService)!;
        manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "LordaVel", NotificationImportance.Default));
        manager.Notify(Interlocked.Increment(ref _lastId), new Notification.Builder(context, ChannelId).SetSmallIcon(Android.Resource.Drawable.IcDialogInfo).SetContentTitle(title).SetContentText(message).Build());
    }
}
