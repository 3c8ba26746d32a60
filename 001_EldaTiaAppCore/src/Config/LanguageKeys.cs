using System.Collections.Generic;

namespace EldaTia.App.Core.Config
{
    /// <summary>
    /// Message kinds and fixed lists shared by the view models and the activities.
    /// </summary>
    public static class LanguageKeys
    {
        /// <summary>
        /// Kind of a message shown to the user. Error is 0 and Success is 1, because callers cast
        /// an outcome (0 = failed, 1 = succeeded) to this type. The spellings used by the
        /// activities (ERROR, WARNING, warning, Information, Ko) share the value of the matching
        /// kind; INFO, the activities' report of a good result (a scan that registered), is Success.
        /// </summary>
        public enum MessageType
        {
            Error = 0,
            Success = 1,
            Info = 2,
            Warning = 3,
            NULL = 4,
            CUSTOM_INFO = 5,
            App = 6,

            ERROR = Error,
            INFO = Success,
            WARNING = Warning,
            warning = Warning,
            Information = Info,
            Ko = Error
        }

        /// <summary>
        /// Named by an alias in the login activity; no value is used.
        /// </summary>
        public enum SortType
        {
        }

        /// <summary>
        /// Labels of the appointment reminder choices, in the order of
        /// CreateEditAppuntamentoViewModel.NotificationReminderValues.
        /// </summary>
        public static List<string> AppointmentReminderValuesList = new List<string>()
        {
            "Nessun promemoria",
            "5 minuti prima",
            "15 minuti prima",
            "30 minuti prima",
            "1 ora prima",
            "2 ore prima",
            "1 giorno prima",
        };
    }
}
