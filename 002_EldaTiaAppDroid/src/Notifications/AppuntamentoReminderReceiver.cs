using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using EldaTia.App.Droid.Activities;
using EldaTia.App.Droid.Src.Messaging;

namespace EldaTia.App.Droid.Src.Notifications
{
    /// <summary>
    /// Fired by the alarm set when an appointment with a reminder is saved; shows the reminder as
    /// a notification that opens the app.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class AppuntamentoReminderReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var reminder = AppuntamentoReminderModel.FromIntent(intent);

            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            // Channels exist only from API 26; creating an existing channel again changes nothing.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                notificationManager.CreateNotificationChannel(new NotificationChannel(JustFcmListenerService.CHANNEL, "canale notifica", NotificationImportance.High));
            }

            var openIntent = new Intent(context, typeof(MainJust));
            openIntent.AddFlags(ActivityFlags.SingleTop);
            // The appointment id keys both the pending intent and the notification, so a second
            // reminder for the same appointment replaces the first one.
            var requestCode = (reminder.AppuntamentoId ?? "").GetHashCode();
            var flags = (int)Build.VERSION.SdkInt >= 31 ? PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable : PendingIntentFlags.UpdateCurrent;
            var pendingIntent = PendingIntent.GetActivity(context, requestCode, openIntent, flags);

            var notification = new NotificationCompat.Builder(context, JustFcmListenerService.CHANNEL)
                .SetSmallIcon(Resource.Drawable.ic_stat_ic_justnotification)
                .SetContentTitle(reminder.Title)
                .SetContentText(reminder.Subtitle)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetPriority(NotificationCompat.PriorityHigh)
                .Build();

            notificationManager.Notify(requestCode, notification);
        }
    }
}
