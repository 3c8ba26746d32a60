using Android.Content;

namespace EldaTia.App.Droid.Src.Notifications
{
    /// <summary>
    /// What a lead (individuazione) note reminder alarm carries: the intent extra keys and the
    /// values read back from them when the alarm fires.
    /// </summary>
    public class IndividuazioniReminderModel
    {
        public const string INDIVIDUAZIONE_ID_KEY = "INDIVIDUAZIONE_REMINDER_ID";
        public const string TITLE_KEY = "INDIVIDUAZIONE_REMINDER_TITLE";
        public const string SUBTITLE_KEY = "INDIVIDUAZIONE_REMINDER_SUBTITLE";

        public string IndividuazioneId { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }

        public static IndividuazioniReminderModel FromIntent(Intent intent)
        {
            return new IndividuazioniReminderModel
            {
                IndividuazioneId = intent.GetStringExtra(INDIVIDUAZIONE_ID_KEY),
                Title = intent.GetStringExtra(TITLE_KEY),
                Subtitle = intent.GetStringExtra(SUBTITLE_KEY)
            };
        }
    }
}
