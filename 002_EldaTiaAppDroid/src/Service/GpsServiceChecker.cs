using Android.App;
using Android.Content;
using Android.Locations;
using Android.Provider;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Droid.Src.Service
{
    /// <summary>
    /// The GPS provider of the system location service; its settings page is the system one.
    /// </summary>
    public class GpsServiceChecker : IGpsServiceChecker
    {
        public bool IsEnabled => ((LocationManager)Application.Context.GetSystemService(Context.LocationService)).IsProviderEnabled(LocationManager.GpsProvider);

        public void ShowGpsServiceSettings()
        {
            Application.Context.StartActivity(new Intent(Settings.ActionLocationSourceSettings).AddFlags(ActivityFlags.NewTask));
        }
    }
}
