/*
 * Fills address data from coordinates, and coordinates from an address, through the Google Maps
 * geocoding web service. An instance wraps either a Cliente or a Party and keeps the shared
 * database context. startReverseGeocoding writes address parts into whichever entity it holds.
 * startGeocoding needs a Cliente; it writes latitude and longitude and saves the client. Both
 * download and parse the response synchronously through the check methods, then report the outcome
 * through the public callbacks instead of a return value.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Maui.Devices.Sensors;
using EldaTia.App.Core.DataModels;
using Newtonsoft.Json;
using System.Linq;

using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.DBEngine;

namespace EldaTia.App.Core.Utilities
{
    public class Geolocate
    {
        IDB db;

        const string apiKey = "YOUR_GOOGLE_MAPS_API_KEY";
        Cliente cliente;
        Party party;
        /// <summary>
        /// These callbacks fire whether or not the call succeeded, so subscribers must read the
        /// bool; assign them before starting.
        /// </summary>
        public Action<bool> OnGeocodingFinished;
        public Action<bool,Cliente> OnReverseGeocodingClienteFinished;
        public Action<bool, Party> OnReverseGeocodingPartyFinished;

        public Geolocate(Cliente cliente)
        {
            // Each constructor sets only one of cliente and party, leaving the other null.
            this.cliente = cliente;
            db = ApplicationDataContext.CtxV2Extender;
        }

        public Geolocate(Party party)
        {
            this.party = party;
            db = ApplicationDataContext.CtxV2Extender;
        }

        public async Task startReverseGeocoding(Location location)
        {
            var isOK = false;
            try
            {
                // The download blocks the calling thread; the final await of an already completed
                // task does not yield. A failed request or null status throws into the outer catch
                // and gives false.
                var result = checkReverseMapResult(location);
                if (result.status.ToUpper() == "OK")
                {
                    try
                    {
                        // Only the first result is read, and an empty results array throws into
                        // the inner catch. A component type that is absent leaves its field null.
                        var address_components = result.results.FirstOrDefault().address_components;
                        var route = address_components.Where(arg => arg.types.Contains("route")).FirstOrDefault()?.long_name;
                        var locality = address_components.Where(arg => arg.types.Contains("locality")).FirstOrDefault()?.long_name;
                        var district = address_components.Where(arg => arg.types.Contains("administrative_area_level_2")).FirstOrDefault()?.short_name;
                        var postal_code = address_components.Where(arg => arg.types.Contains("postal_code")).FirstOrDefault()?.long_name;

                        // Values are set in memory only; nothing here saves the reverse-geocoded
                        // entity.
                        if (cliente != null)
                        {
                            cliente.Indirizzo = route;
                            cliente.Citta = locality;
                            cliente.Provincia = district;
                            cliente.Cap = postal_code;
                        }else  if (party != null)
                        {                         
                            // Party gets only city and district, e.g. locality Roma and district
                            // RM give "Roma (RM)". A missing part leaves its slot empty.
                            party.Luogo = locality + " ("+ district + ")";                       
                        }


                        isOK = true;
                    }
                    catch (Exception e)
                    {
                        Analytics.Track(e.Message, e.Source, e.StackTrace);
                        isOK = false;
                    }
                }
                else
                {
                    isOK = false;
                }

            }
            catch (Exception e)
            {
                Analytics.Track(e.Message, e.Source, e.StackTrace);
                isOK = false;
            }

            // Both callbacks fire, and the one for the other entity type receives null.
            OnReverseGeocodingClienteFinished?.Invoke(isOK, cliente);
            OnReverseGeocodingPartyFinished?.Invoke(isOK, party);
            await Task.FromResult(0);
        }

        public async Task startGeocoding()
        {
            var isSuccess = false;
            // Needs an instance built with a Cliente, since the address is read before the try.
            var address = formatAddress(cliente);
            GoogleGeoCodeResponse result = null;
            try
            {
                result = checkMapResult(address);
            }
            catch (Exception e)
            {
                Analytics.Track(e.Message, e.Source, e.StackTrace);
            }
            // The null-conditional checks cover a failed download; result then stays null, and the
            // else branch reports an empty status.
            if (result?.status?.ToUpper() == "OK")
            {
                try
                {
                    cliente.Lat = result.results.FirstOrDefault().geometry.location.lat;
                    cliente.Lng = result.results.FirstOrDefault().geometry.location.lng;
                    // Success requires the repository to report exactly one updated row. The
                    // coordinates stay on the object even when it does not.
                    if (db.ClienteRepo.Update(cliente, false) == 1)
                    {
                        isSuccess = true;
                    }
                }
                catch (Exception e)
                {
                    Analytics.Track(e.Message, e.Source, e.StackTrace);
                    isSuccess = false;
                }
            }
            else
            {
                // Created only for logging and never thrown, so its Source and StackTrace are
                // null.
                var ex = new Exception($"Geocoding status {result?.status ?? string.Empty}: {cliente.Id} - {cliente.CodInc ?? string.Empty}");
                Analytics.Track(ex.Message, ex.Source, ex.StackTrace);
                isSuccess = false;
            }

            OnGeocodingFinished?.Invoke(isSuccess);
            await Task.FromResult(0);
        }

        private string formatAddress(Cliente entry)
        {
            return $"{entry.Indirizzo} {entry.Cap} {entry.Citta} {entry.Provincia}";
        }

        /// <summary>
        /// Base address of the map service: the environment variable ELDATIA_GEOCODING, or the
        /// service's own address when it is not set.
        /// </summary>
        private static string MapBase(string service)
        {
            var server = Environment.GetEnvironmentVariable("ELDATIA_GEOCODING");
            return string.IsNullOrEmpty(server) ? service : server.TrimEnd('/') + "/";
        }

        private GoogleGeoCodeResponse checkMapResult(string address)
        {
            var url = $"{MapBase("https://maps.google.com/")}maps/api/geocode/json?language=IT&region=&bounds=&components=&key={apiKey}&address={address}&sensor=false";
            var webClient = new WebClient();
            string result = webClient.DownloadString(url);
            GoogleGeoCodeResponse response = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleGeoCodeResponse>(result);
            return response;
        }

        private GoogleGeoCodeResponse checkReverseMapResult(Location position)
        {
            // Coordinates are formatted with the current culture, so a decimal comma is turned
            // into a dot: 45,46 becomes 45.46.
            var url = $"{MapBase("https://maps.googleapis.com/")}maps/api/geocode/json?latlng={position.Latitude.ToString().Replace(",", ".")},{position.Longitude.ToString().Replace(",", ".")}&key={apiKey}";
            var webClient = new WebClient();
            string result = webClient.DownloadString(url);
            GoogleGeoCodeResponse response = Newtonsoft.Json.JsonConvert.DeserializeObject<GoogleGeoCodeResponse>(result);
            return response;
        }
    }

    /// <summary>
    /// Property names follow the JSON field names of the geocoding response, so Newtonsoft binds
    /// them directly.
    /// </summary>
    public class GoogleGeoCodeResponse
    {
        public string status { get; set; }
        public Results[] results { get; set; }

        public class Results
        {
            public string formatted_address { get; set; }
            public Geometry geometry { get; set; }
            public string[] types { get; set; }

            public Address_component[] address_components { get; set; }
        }

        public class Geometry
        {
            public string location_type { get; set; }
            public Location location { get; set; }
        }

        /// <summary>
        /// This nested Location holds parsed coordinates; it is distinct from the Maui Location
        /// taken by startReverseGeocoding.
        /// </summary>
        public class Location
        {
            public float lat { get; set; }
            public float lng { get; set; }
        }

        public class Address_component
        {
            public string long_name { get; set; }
            public string short_name { get; set; }
            public string[] types { get; set; }
        }
    }
}
