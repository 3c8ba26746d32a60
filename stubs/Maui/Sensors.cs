// Stands in for Microsoft.Maui (device APIs): Geolocation and Location.
namespace Microsoft.Maui.Devices.Sensors
{
    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Medium
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }
        public TimeSpan Timeout { get; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// Where the stand-in phone is (the host may move it; null = no fix). Default: Milan.
        /// </summary>
        public static Location CurrentLocation { get; set; } = new Location(45.4642, 9.1900);

        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
        {
            cancelToken.ThrowIfCancellationRequested();
            var current = CurrentLocation;
            return Task.FromResult(current == null ? null : new Location(current.Latitude, current.Longitude));
        }
    }
}
