/*
 * Shows a map with the user's own position and a marker for each client. OnCreate subscribes to
 * the view model's events and then starts CreateMapAsync. When the view model reports a location,
 * a map fragment is added and requested asynchronously, and OnMapReady places all markers. Clients
 * flagged IsPDC get a green marker and a suffixed title, the others get blue ones. The events are
 * unsubscribed in OnDestroy, and alert messages are shown as long toasts.
 */
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using Microsoft.Maui.Devices.Sensors;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.ViewModels;
using System;
using System.Threading.Tasks;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "ClienteMapActivity")]
    public class ClienteMapActivity : BaseSimpleActivity<ClientiMapViewModel>, IOnMapReadyCallback
    {
        private Button btn_map_close;
        /// <summary>
        /// Null until OnMapReady runs; SetUpMap uses it to decide whether a map fragment still
        /// needs to be added.
        /// </summary>
        private GoogleMap GMap;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.clienteMapLayout);

            btn_map_close = FindViewById<Button>(Resource.Id.btn_map_close);

            // Handlers are attached before CreateMapAsync starts so a location result raised
            // during that call is not missed.
            SetEventHandler();

            // The background task only posts back to the UI thread, so CreateMapAsync itself
            // starts on the UI thread.
            Task.Run(() => { RunOnUiThread(async () => { await ViewModel.CreateMapAsync(); }); });
        }

        protected override void OnDestroy()
        {
            // Mirrors SetEventHandler so the view model stops calling into this activity once it
            // is destroyed.
            ViewModel.OnLocationSuccess -= DoLocationSuccessViewModel;
            ViewModel.OnGpsServiceDisabled -= DoGpsServiceDisabled;

            base.OnDestroy();
        }

        /// <summary>
        /// Only the message is shown; title, type, duration and the tap and dismiss callbacks are
        /// ignored.
        /// </summary>
        public override void ShowAlertMessageNotification(string title, string message, object messageType, TimeSpan? duration = null, Action onTapped = null, Action onDismiss = null)
        {
            Toast.MakeText(this, message, ToastLength.Long).Show();
        }

        private void SetEventHandler()
        {
            btn_map_close.Click += Btn_Map_Close_Click;

            ViewModel.OnLocationSuccess += DoLocationSuccessViewModel;
            ViewModel.OnGpsServiceDisabled += DoGpsServiceDisabled;
        }

        void DoLocationSuccessViewModel(object sender, Location e)
        {
            SetUpMap();
        }

        private void SetUpMap()
        {
            if (GMap == null)
            {
                var mapFragment = SupportMapFragment.NewInstance();
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.mapFragment, mapFragment).Commit();
                // OnMapReady is called back on this activity once the fragment's map is available.
                mapFragment.GetMapAsync(this);
            }
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            GMap = googleMap;
            GMap.UiSettings.ZoomControlsEnabled = true;
            GMap.UiSettings.CompassEnabled = true;

            // The user's marker is placed only when both latitude and longitude have values.
            if (ViewModel.MyLatitude.HasValue)
            {
                if (ViewModel.MyLongitude.HasValue)
                {
                    LatLng mypos = new LatLng(ViewModel.MyLatitude.Value, ViewModel.MyLongitude.Value);

                    // A hue of 0 gives the default red marker, distinguishing the user from the
                    // green and blue client markers.
                    float color = 0;
                    var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(mypos, 10);

                    GMap.MoveCamera(cameraUpdate);
                    MarkerOptions mapMarkerOptions = new MarkerOptions()
                        .SetPosition(mypos)
                        .SetTitle(ViewModel.MyDisplayName)
                        .SetIcon(BitmapDescriptorFactory.DefaultMarker(color));
                    GMap.AddMarker(mapMarkerOptions);
                }
            }

            var listCliente = ViewModel.ClientiList;
            foreach (var cliente in listCliente)
            {
                LatLng checkin = new LatLng(cliente.Latitude, cliente.Longitude);

                // For example, a PDC client named Rossi gets a green marker titled "Rossi"
                // followed by a space and the localized next-client text.
                float color = cliente.IsPDC ? BitmapDescriptorFactory.HueGreen : BitmapDescriptorFactory.HueBlue;
                string title = cliente.DisplayName + (cliente.IsPDC ? " " + GetString(Resource.String.details_prossimo_cliente) : string.Empty);

                MarkerOptions clienteMapMarkerOptions = new MarkerOptions()
                    .SetPosition(checkin)
                    .SetTitle(title)
                    .SetIcon(BitmapDescriptorFactory.DefaultMarker(color));

                GMap.AddMarker(clienteMapMarkerOptions);
            }
        }

        private void Btn_Map_Close_Click(object sender, EventArgs e)
        {
            ViewModel.CloseViewModel();
        }
    }
}
