using Android.App;
using Android.Content;

namespace EldaTia.App.Droid.Src.Notifications
{
    /// <summary>
    /// Fired by the alarm set when a lead note with a reminder is saved; shows the reminder as
    /// a notification that opens the app.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class IndividuazioniReminderReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var reminder = IndividuazioniReminderModel.FromIntent(intent);

            ReminderNotification.Show(context, reminder.IndividuazioneId, reminder.Title, reminder.Subtitle);
        }
    }
}
