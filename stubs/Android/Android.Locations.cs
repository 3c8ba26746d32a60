// Stands in for Android.Locations.LocationManager's provider check and Android.Provider.Settings' location page (what 002's GpsServiceChecker calls).
namespace Android.Locations
{
    public partial class LocationManager
    {
        public const string GpsProvider = "gps";

        /// <summary>Whether the phone's location (GPS) is switched on; the host may switch it off.</summary>
        public static bool GpsEnabled { get; set; } = true;

        public bool IsProviderEnabled(string provider) => provider == GpsProvider && GpsEnabled;
    }
}

namespace Android.Provider
{
    public static partial class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}
