/*
 * Contract for changing the app's culture or locale and for getting strings or a Context that
 * follow it.
 */
using Android.Content;
using Android.Content.Res;
using Color = Android.Graphics.Color;

namespace EldaTia.App.Droid.Src.Service
{
    public interface ILocalizationService
    {
        void SetCulture(string currentCulture);
        void SetLocale(string languageCode);
        void SetLocale(Java.Util.Locale locale);
        string GetString(int resId);
        Context GetLocalizedContext();
    }
}
