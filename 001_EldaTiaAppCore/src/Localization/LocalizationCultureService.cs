/*
 * Holds the fixed list of supported languages and switches the app's culture. SetCulture applies a
 * culture name to the current thread and as the default for threads that have no culture of their
 * own, for both formatting and UI resources, but changes nothing when the current thread's culture
 * already has that name.
 */
using System.Globalization;

namespace EldaTia.App.Core.Localization
{
    public class LocalizationCultureService
    {

        /// <summary>
        /// Describes one supported language; Script is null except where the culture name carries a
        /// script subtag, as in sr-Latn-RS.
        /// </summary>
        public record LocalizationAvailable
        {
            public string Region { get; set; }

            public string Script { get; set; }

            public string TwoLetterIsoLanguage { get; set; }

            public string CultureCode { get; set; }

            public string LanguageCode { get; set; }
        }

        public static class LocalizationAvailables
        {
            /// <summary>
            /// Builds a new six-entry list on each call; CultureCode is the full name to pass to
            /// SetCulture and LanguageCode is that name without its region, so sr-Latn-RS gives
            /// sr-Latn.
            /// </summary>
            public static IEnumerable<LocalizationAvailable> GetAvailableLanguages()
            {
                return new List<LocalizationAvailable>
                {
                     new LocalizationAvailable { Region = "RS", Script = "Latn", TwoLetterIsoLanguage = "sr", CultureCode = "sr-Latn-RS", LanguageCode = "sr-Latn"},
                     new LocalizationAvailable { Region = "AT", Script = null, TwoLetterIsoLanguage = "de", CultureCode = "de-AT", LanguageCode = "de"},
                     new LocalizationAvailable { Region = "IT", Script = null, TwoLetterIsoLanguage = "it", CultureCode = "it-IT", LanguageCode = "it"},
                     new LocalizationAvailable { Region = "ES", Script = null, TwoLetterIsoLanguage = "es", CultureCode = "es-ES", LanguageCode = "es"},
                     new LocalizationAvailable { Region = "SI", Script = null, TwoLetterIsoLanguage = "sl", CultureCode = "sl-SI", LanguageCode = "sl"},
                     new LocalizationAvailable { Region = "HR", Script = null, TwoLetterIsoLanguage = "hr", CultureCode = "hr-HR", LanguageCode = "hr"}
               };
            }
        }


      

        /// <summary>
        /// Names compare case-insensitively, so de-at equals de-AT; only CurrentCulture is checked,
        /// not CurrentUICulture.
        /// </summary>
        public bool IsSameCulture(string culture) =>
Thread.CurrentThread.CurrentCulture.Name.Equals(culture, StringComparison.OrdinalIgnoreCase);

        public void SetCulture(string currentCulture)
        {
            if (!IsSameCulture(currentCulture))
            {
                // An unknown name throws CultureNotFoundException here, before any culture has
                // been changed.
                var ci = new CultureInfo(currentCulture);
                // Defaults are set first so threads that have no culture of their own also pick up
                // the new culture, then the current thread is switched directly.
                CultureInfo.DefaultThreadCurrentCulture = ci;
                CultureInfo.DefaultThreadCurrentUICulture = ci;
                Thread.CurrentThread.CurrentCulture = ci;
                Thread.CurrentThread.CurrentUICulture = ci;
            }
        }
    
    }
}
