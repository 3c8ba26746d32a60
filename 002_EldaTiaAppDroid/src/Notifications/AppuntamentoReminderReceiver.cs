using Android.App;
using Android.Content;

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

            ReminderNotification.Show(context, reminder.AppuntamentoId, reminder.Title, reminder.Subtitle);
        }
    }
}
