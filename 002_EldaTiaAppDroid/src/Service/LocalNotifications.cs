/*
 * Posts, replaces and removes reminder notifications through the system notification manager. The
 * request code given to SendLocalNotification is used as the notification id, so passing the same
 * code to DeleteNotification removes that reminder.
 */
using System;
using Android.App;
using AndroidX.Core.App;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Droid.Src.Service
{
    /// <summary>
    /// Reminders posted through the system notification manager, identified by their request code.
    /// </summary>
    public class LocalNotifications : ILocalNotifications
    {
        public void SendLocalNotification(DateTime start, DateTime end, int requestCode)
        {
            var context = Application.Context;
            var notification = new NotificationCompat.Builder(context)
                .SetContentTitle(context.GetString(Resource.String.app_name))
                .SetContentText($"{start:dd/MM/yyyy HH:mm} - {end:dd/MM/yyyy HH:mm}")
                .SetSmallIcon(Resource.Drawable.ic_launcher)
                .SetAutoCancel(true)
                .Build();
            // Notifying again with a code that is already shown replaces that notification instead
            // of adding a second one.
            NotificationManagerCompat.From(context).Notify(requestCode, notification);
        }

        public void DeleteNotification(int requestCode)
        {
            NotificationManagerCompat.From(Application.Context).Cancel(requestCode);
        }

        /// <summary>
        /// Removes every notification the app has posted, whatever its code.
        /// </summary>
        public void DeleteAllNotification()
        {
            ((NotificationManager)Application.Context.GetSystemService(Android.Content.Context.NotificationService)).CancelAll();
        }
    }
}
