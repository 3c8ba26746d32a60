/*
 * Shows one record's location on an embedded Google map and lets the user open the same point in
 * an external maps app. OnCreate inflates the layout, adds a SupportMapFragment into the map
 * container and requests the map asynchronously. OnMapReady then centres the camera on the record,
 * adds a green marker for it and a red default marker for each entry in its Distances list, and
 * only then wires the open-map button. Coordinates and display name are read from the view model
 * parameters on every access.
 */
using _Microsoft.Android.Resource.Designer;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.ViewModels;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using System;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "IndiDetailMapActivity")]
    public class IndiDetailMapActivity : BaseSimpleActivity<IndiMapViewModel>, IOnMapReadyCallback
    {
        private GoogleMap GMap;
        /// <summary>
        /// These properties read through ViewModel.Parameters.Individuazione on each call, so
        /// Parameters and Individuazione must be set before the map or the button code runs.
        /// </summary>
        private double IndiLatitude => ViewModel.Parameters.Individuazione.Latitude;
        private double IndiLongitudine => ViewModel.Parameters.Individuazione.Longitude;
        private string IndiDisplayName => ViewModel.Parameters.Individuazione.DisplayName;
        
        Button btn_open_map;
        Button btn_map_close;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.indi_detail_map_screen);

            btn_open_map = FindViewById<Button>(Resource.Id.btn_open_map);
            btn_map_close = FindViewById<Button>(Resource.Id.btn_map_close);

            SetUpMap();

            btn_map_close.Click += Btn_Map_Close_Click;
        }

        private void Btn_Map_Close_Click(object sender, EventArgs e)
        {
            ViewModel.CloseViewModel();
        }

        private void SetUpMap()
        {
            // Until OnMapReady delivers a map GMap stays null, so this guard only holds back a
            // second fragment once a map has arrived.
            if (GMap == null)
            {
                SupportMapFragment mapFragment = SupportMapFragment.NewInstance();
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.map, mapFragment).Commit();
                // Passing this registers the activity as the IOnMapReadyCallback, so OnMapReady is
                // called once the map is available.
                mapFragment.GetMapAsync(this);

             
            }
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            GMap = googleMap;
            GMap.UiSettings.ZoomControlsEnabled = true;
            GMap.UiSettings.CompassEnabled = true;   
           
            LatLng coordinates = new LatLng(IndiLatitude, IndiLongitudine);

            var selectedMarkerHue = BitmapDescriptorFactory.HueGreen;
           

            // The camera moves to zoom level 10 without animation, before any marker is added.
            var camera = CameraUpdateFactory.NewLatLngZoom(coordinates, 10);
            GMap.MoveCamera(camera);
            var marker = new MarkerOptions().SetPosition(coordinates).SetTitle(IndiDisplayName).SetIcon(BitmapDescriptorFactory.DefaultMarker(selectedMarkerHue));

            GMap.AddMarker(marker);

            // Add logic for markers
            foreach (IndividuazioniAssign individuazioniAssign in ViewModel.Parameters.Individuazione.Distances)
            {
                LatLng coord = new LatLng((double)individuazioniAssign.Latitude, (double)individuazioniAssign.Longitude);
                // Hue 0 is the red default marker, which sets each assigned entry apart from the
                // green record marker.
                var agentMarkerHue = 0.0f;

                var mark = new MarkerOptions().SetPosition(coord).SetTitle(individuazioniAssign.NameAG).SetIcon(BitmapDescriptorFactory.DefaultMarker(agentMarkerHue));
                
                GMap.AddMarker(mark);
            }



            // The click handler is attached here rather than in OnCreate, so the open-map button
            // does nothing until the map is ready.
            btn_open_map.Click += Btn_Open_Map_Click;
        }

        private void Btn_Open_Map_Click(object sender, EventArgs e)
        {
            // Values are formatted to six decimals and any comma is turned into a dot. A
            // decimal-comma locale would give 45,123456, which becomes 45.123456 as the geo URI
            // requires.
            string lat = string.Format("{0:0.000000}", IndiLatitude).Replace(",",".");
            string lon = string.Format("{0:0.000000}", IndiLongitudine).Replace(",", ".");

            // The geo:0,0?q=lat,lon(label) form asks a maps app to drop a labelled pin, for
            // example geo:0,0?q=45.123456,9.654321(Name).
            var uri = string.Format("geo:0,0?q={0},{1}({2})", lat, lon, IndiDisplayName);


            var geoUri = Android.Net.Uri.Parse(uri);
            var mapIntent = new Intent(Intent.ActionView, geoUri);
            StartActivity(mapIntent);
            
        }
    }
}
