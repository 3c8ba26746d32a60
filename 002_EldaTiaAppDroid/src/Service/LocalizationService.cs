using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.Res;
using EldaTia.App.Core.Localization;

namespace EldaTia.App.Droid.Src.Service
{
    /// <summary>
    /// Android strings in the chosen language: a context over the application whose configuration
    /// carries the chosen locale (the device's own until one is chosen).
    /// </summary>
    public class LocalizationService : ILocalizationService
    {
        private Java.Util.Locale _locale;

        public void SetCulture(string currentCulture)
        {
            new LocalizationCultureService().SetCulture(currentCulture);
            SetLocale(new CultureInfo(currentCulture).TwoLetterISOLanguageName);
        }

        public void SetLocale(string languageCode) => SetLocale(new Java.Util.Locale(languageCode));

        public void SetLocale(Java.Util.Locale locale)
        {
            _locale = locale;
            Java.Util.Locale.Default = locale;
        }

        public string GetString(int resId) => GetLocalizedContext().GetString(resId);

        public Context GetLocalizedContext()
        {
            var context = Application.Context;
            var configuration = new Configuration(context.Resources.Configuration);
            if (_locale != null)
                configuration.SetLocale(_locale);
            return context.CreateConfigurationContext(configuration);
        }
    }
}
