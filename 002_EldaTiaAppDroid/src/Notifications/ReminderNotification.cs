using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using EldaTia.App.Droid.Activities;
using EldaTia.App.Droid.Src.Messaging;

namespace EldaTia.App.Droid.Src.Notifications
{
    /// <summary>
    /// Shows a reminder (appointment or lead note) as a notification that opens the app.
    /// </summary>
    public static class ReminderNotification
    {
        public static void Show(Context context, string id, string title, string subtitle)
        {
            var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            // Channels exist only from API 26; creating an existing channel again changes nothing.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                notificationManager.CreateNotificationChannel(new NotificationChannel(JustFcmListenerService.CHANNEL, "canale notifica", NotificationImportance.High));
            }

            var openIntent = new Intent(context, typeof(MainJust));
            openIntent.AddFlags(ActivityFlags.SingleTop);
            // The id keys both the pending intent and the notification, so a second reminder for the
            // same appointment or lead replaces the first one.
            var requestCode = (id ?? "").GetHashCode();
            var flags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable : PendingIntentFlags.UpdateCurrent;
            var pendingIntent = PendingIntent.GetActivity(context, requestCode, openIntent, flags);

            var notification = new NotificationCompat.Builder(context, JustFcmListenerService.CHANNEL)
                .SetSmallIcon(Resource.Drawable.ic_stat_ic_justnotification)
                .SetContentTitle(title)
                .SetContentText(subtitle)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent)
                .SetPriority(NotificationCompat.PriorityHigh)
                .Build();

            notificationManager.Notify(requestCode, notification);
        }
    }
}
