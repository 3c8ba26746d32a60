using System;
using Microsoft.Maui.Devices.Sensors;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Interfaces
{
    /// <summary>
    /// Wraps device geolocation; results are reported both by the task and by the events.
    /// </summary>
    public interface ILocationService
    {
        /// <summary>
        /// Last known position; may lag behind a pending GetCurrentLocation call.
        /// </summary>
        Location CurrentLocation { get; }

        event EventHandler<Location> OnLocationSuccess;
        /// <summary>
        /// Raised when a request fails or times out, instead of an exception on the caller.
        /// </summary>
        event EventHandler<Exception> OnLocationFailed;

        /// <summary>
        /// Posizione attuale dell'utente
        /// </summary>
        Task<Location> GetCurrentLocation();

        /// <summary>
        /// Precisione dell'operazione di ricerca posizione
        /// </summary>
        GeolocationAccuracy Accuracy { get; set; }

        /// <summary>
        /// Timeout dell'operazione di ricerca posizione
        /// </summary>
        TimeSpan LocationRequestTimeout { get; set; }
    }
}
