// Stands in for Google Play Services (Android.Gms.Maps + Model, Android.Gms.Tasks, Android.Gms.Vision + Barcodes): maps, camera and detector hold their state (a map shows as a view that takes taps); tasks are complete when handed out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    /// <summary>The fragment that holds a map; the map is ready as soon as it is asked for.</summary>
    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        public GoogleMap Map { get; } = new GoogleMap();

        public static SupportMapFragment NewInstance() => new SupportMapFragment();

        public void GetMapAsync(IOnMapReadyCallback callback) => callback.OnMapReady(Map);

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState) => new MapView(Activity, Map);
    }

    /// <summary>The map on screen: a tap raises the map's click at the camera's target; the screen print lists its markers.</summary>
    sealed class MapView : Android.Widget.FrameLayout
    {
        readonly GoogleMap map;
        public MapView(Android.Content.Context context, GoogleMap map) : base(context)
        {
            this.map = map;
            Click += (s, e) => map.PerformMapClick(map.CameraPosition.Target);
        }
        internal override string ScreenText => "markers: " + string.Join(", ", map.Markers.Select(m => $"\"{m.Title}\" " + string.Format(CultureInfo.InvariantCulture, "{0:0.######},{1:0.######}", m.Position.Latitude, m.Position.Longitude)));
    }

    /// <summary>A map that remembers its markers, camera and settings; nothing is drawn.</summary>
    public class GoogleMap : Java.Lang.Object
    {
        public UiSettings UiSettings { get; } = new UiSettings();
        public IList<Marker> Markers { get; } = new List<Marker>();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2f);

        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options.Position, options.Title, options.Icon);
            Markers.Add(marker);
            return marker;
        }

        public void MoveCamera(CameraUpdate update) => CameraPosition = new CameraPosition(update.Target, update.Zoom);

        /// <summary>A tap on the map at the given point (raised by the device).</summary>
        public void PerformMapClick(LatLng point) => MapClick?.Invoke(this, new MapClickEventArgs(point));

        /// <summary>A tap on one of the markers (raised by the device).</summary>
        public void PerformMarkerClick(Marker marker) => MarkerClick?.Invoke(this, new MarkerClickEventArgs(marker));

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }
            public LatLng Point { get; }
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(Marker marker) { Marker = marker; }
            public Marker Marker { get; }
        }
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool CompassEnabled { get; set; } = true;
        public bool ZoomControlsEnabled { get; set; }
        public bool ScrollGesturesEnabled { get; set; } = true;
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom);
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }

    /// <summary>A marker icon; the default marker is only a hue.</summary>
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(float hue) { Hue = hue; }
        public float Hue { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public const float HueGreen = 120f;
        public const float HueBlue = 240f;

        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor(hue);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor iconDescriptor) { Icon = iconDescriptor; return this; }
    }

    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(LatLng position, string title, BitmapDescriptor icon) { Position = position; Title = title; Icon = icon; }
        public LatLng Position { get; }
        public string Title { get; }
        public BitmapDescriptor Icon { get; }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    /// <summary>A finished Play Services task: it holds its result, its failure or its cancellation.</summary>
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result, Java.Lang.Exception exception, bool canceled) { Result = result; Exception = exception; IsCanceled = canceled; }

        public Java.Lang.Object Result { get; }
        public Java.Lang.Exception Exception { get; }
        public bool IsCanceled { get; }
        public bool IsSuccessful => !IsCanceled && Exception == null;

        /// <summary>The task is already complete, so the listener is called at once.</summary>
        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            listener.OnComplete(this);
            return this;
        }
    }

    /// <summary>Makes finished tasks.</summary>
    public static class Tasks
    {
        public static Task ForResult(Java.Lang.Object result) => new Task(result, null, false);
        public static Task ForException(Java.Lang.Exception exception) => new Task(null, exception, false);
        public static Task ForCanceled() => new Task(null, null, true);
    }
}

namespace Android.Gms.Vision
{
    /// <summary>Finds things in camera frames and hands them to its processor.</summary>
    public abstract class Detector : Java.Lang.Object
    {
        public IProcessor Processor { get; private set; }

        public void SetProcessor(IProcessor processor) => Processor = processor;

        protected override void Dispose(bool disposing)
        {
            if (disposing) Processor?.Release();
            base.Dispose(disposing);
        }

        public interface IProcessor
        {
            void ReceiveDetections(Detections detections);
            void Release();
        }

        public class Detections : Java.Lang.Object
        {
            public Detections(Android.Util.SparseArray detectedItems) { DetectedItems = detectedItems; }
            public Android.Util.SparseArray DetectedItems { get; }
        }
    }

    /// <summary>The camera feeding a detector: keeps the requested settings and its camera.</summary>
    public class CameraSource : Java.Lang.Object
    {
        // Found by reflection (Class.GetDeclaredFields) to switch the torch.
        readonly Android.Hardware.Camera camera = new Android.Hardware.Camera();

        CameraSource(Detector detector, int previewWidth, int previewHeight, bool autoFocus)
        {
            Detector = detector; PreviewWidth = previewWidth; PreviewHeight = previewHeight; AutoFocusEnabled = autoFocus;
        }

        public Detector Detector { get; }
        public int PreviewWidth { get; }
        public int PreviewHeight { get; }
        public bool AutoFocusEnabled { get; }
        public bool IsRunning { get; private set; }

        /// <summary>The camera whose preview runs now: what is held in front of it reaches its detector (Device.Scan).</summary>
        internal static CameraSource Running { get; private set; }

        /// <summary>Starts the preview on the surface; frames come only when the host holds a code in front of it.</summary>
        public CameraSource Start(Android.Views.ISurfaceHolder surfaceHolder) { IsRunning = true; Running = this; return this; }
        public void Stop() { IsRunning = false; if (Running == this) Running = null; }

        public class Builder : Java.Lang.Object
        {
            readonly Detector detector;
            int width = 1024, height = 768;
            bool autoFocus;

            public Builder(Android.Content.Context context, Detector detector) { this.detector = detector; }

            public Builder SetRequestedPreviewSize(int width, int height) { this.width = width; this.height = height; return this; }
            public Builder SetAutoFocusEnabled(bool autoFocusEnabled) { autoFocus = autoFocusEnabled; return this; }
            public CameraSource Build() => new CameraSource(detector, width, height, autoFocus);
        }
    }
}

namespace Android.Gms.Vision.Barcodes
{
    [Flags]
    public enum BarcodeFormat { QrCode = 256 }

    public class BarcodeDetector : Detector
    {
        BarcodeDetector(BarcodeFormat formats) { BarcodeFormats = formats; }

        public BarcodeFormat BarcodeFormats { get; }

        public class Builder : Java.Lang.Object
        {
            BarcodeFormat formats;

            public Builder(Android.Content.Context context) { }

            public Builder SetBarcodeFormats(BarcodeFormat format) { formats = format; return this; }
            public BarcodeDetector Build() => new BarcodeDetector(formats);
        }
    }

    /// <summary>A code found in a frame.</summary>
    public class Barcode : Java.Lang.Object
    {
        public Barcode(string rawValue) { RawValue = rawValue; DisplayValue = rawValue; }
        public string RawValue { get; }
        public string DisplayValue { get; }
    }
}

namespace Android.Util
{
    /// <summary>Objects by int key, in key order (the detections a detector hands its processor).</summary>
    public class SparseArray : Java.Lang.Object
    {
        readonly SortedList<int, Java.Lang.Object> items = new SortedList<int, Java.Lang.Object>();
        public void Put(int key, Java.Lang.Object value) => items[key] = value;
        public Java.Lang.Object Get(int key) => items.TryGetValue(key, out var v) ? v : null;
        public int Size() => items.Count;
        public Java.Lang.Object ValueAt(int index) => items.Values[index];
    }
}
