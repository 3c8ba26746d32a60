/*
 * Wraps the MAUI geolocation lookup so one call builds a request from the settable accuracy and
 * timeout, raises a success or failure event, and returns null instead of throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EldaTia.App.Core.Interfaces;
using Microsoft.Maui.Devices.Sensors;

namespace EldaTia.App.Core.Geolocation;

public class LocationService : ILocationService
{
    public event EventHandler<Location>? OnLocationSuccess;
    public event EventHandler<Exception>? OnLocationFailed;

    /// <summary>
    /// Every read blocks the calling thread on a fresh device lookup, so each access also raises
    /// one of the two events.
    /// </summary>
    public Location? CurrentLocation => GetCurrentLocation().GetAwaiter().GetResult();

    public GeolocationAccuracy Accuracy { get; set; } = GeolocationAccuracy.Medium;
    public TimeSpan LocationRequestTimeout { get; set; } = TimeSpan.FromSeconds(10);

    public async Task<Location?> GetCurrentLocation()
    {
        using var cts = new CancellationTokenSource();

        try
        {
            var request = new GeolocationRequest(Accuracy, LocationRequestTimeout);
            var location = await Microsoft.Maui.Devices.Sensors.Geolocation.GetLocationAsync(request, cts.Token);

            if (location != null)
            {
                OnLocationSuccess?.Invoke(this, location);
                return location;
            }

            // A null fix is turned into an exception so it goes through the same failure event and
            // null return.
            throw new Exception("Location is null!");
        }
        catch (Exception ex)
        {
            // Any exception from the lookup is reported only through this event and then
            // swallowed.
            OnLocationFailed?.Invoke(this, ex);
            return null;
        }
        finally
        {
            if (!cts.IsCancellationRequested)
                cts.Cancel();
        }
    }
}
