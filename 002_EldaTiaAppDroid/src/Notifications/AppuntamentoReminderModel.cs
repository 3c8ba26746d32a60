using Android.Content;

namespace EldaTia.App.Droid.Src.Notifications
{
    /// <summary>
    /// What an appointment reminder alarm carries: the intent extra keys and the values read back
    /// from them when the alarm fires.
    /// </summary>
    public class AppuntamentoReminderModel
    {
        public const string APPUNTAMENTO_ID_KEY = "APPUNTAMENTO_REMINDER_ID";
        public const string TITLE_KEY = "APPUNTAMENTO_REMINDER_TITLE";
        public const string SUBTITLE_KEY = "APPUNTAMENTO_REMINDER_SUBTITLE";

        public string AppuntamentoId { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }

        public static AppuntamentoReminderModel FromIntent(Intent intent)
        {
            return new AppuntamentoReminderModel
            {
                AppuntamentoId = intent.GetStringExtra(APPUNTAMENTO_ID_KEY),
                Title = intent.GetStringExtra(TITLE_KEY),
                Subtitle = intent.GetStringExtra(SUBTITLE_KEY)
            };
        }
    }
}
