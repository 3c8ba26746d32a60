// Stands in for Android (Android.Hardware camera, Camera2 and its Params): a back camera that holds its settings and takes blank pictures.

namespace Android.Hardware
{
    /// <summary>The old camera API: parameters are kept; a picture is a blank frame of the back camera.</summary>
    public class Camera : Java.Lang.Object
    {
        Parameters parameters = new Parameters();

        public static Camera Open() => new Camera();

        /// <summary>Takes a picture: the stand-in sensor sees a blank 640×480 frame, handed encoded to the jpeg callback on the UI thread.</summary>
        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
        {
            var picture = new System.IO.MemoryStream();
            Android.Graphics.Bitmap.CreateBitmap(640, 480, Android.Graphics.Bitmap.Config.Argb8888).Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 90, picture);
            Android.App.Device.Post(() => { shutter?.OnShutter(); jpeg?.OnPictureTaken(picture.ToArray(), this); });
        }

        public void Release() { }

        public interface IShutterCallback { void OnShutter(); }
        public interface IPictureCallback { void OnPictureTaken(byte[] data, Camera camera); }

        /// <summary>A copy of the current settings, as Android hands out.</summary>
        public Parameters GetParameters() => new Parameters { FlashMode = parameters.FlashMode };

        public void SetParameters(Parameters @params) => parameters = @params;

        public class Parameters : Java.Lang.Object
        {
            public const string FlashModeOff = "off";
            public const string FlashModeTorch = "torch";

            public string FlashMode { get; set; } = FlashModeOff;
        }
    }
}

namespace Android.Hardware.Camera2
{
    public class CameraManager : Java.Lang.Object
    {
        public CameraCharacteristics GetCameraCharacteristics(string cameraId) => new CameraCharacteristics();
    }

    public class CameraCharacteristics : Java.Lang.Object
    {
        public sealed class Key : Java.Lang.Object
        {
            internal Key(string name) { Name = name; }
            public string Name { get; }
        }

        public static Key ScalerStreamConfigurationMap { get; } = new Key("android.scaler.streamConfigurationMap");

        public Java.Lang.Object Get(Key key) => key == ScalerStreamConfigurationMap ? new Params.StreamConfigurationMap() : null;
    }
}

namespace Android.Hardware.Camera2.Params
{
    public sealed class StreamConfigurationMap : Java.Lang.Object
    {
        /// <summary>The sizes the stand-in back camera offers, for every format.</summary>
        public Android.Util.Size[] GetOutputSizes(int format) => new[]
        {
            new Android.Util.Size(4000, 3000), new Android.Util.Size(1920, 1080), new Android.Util.Size(1280, 720), new Android.Util.Size(640, 480),
        };
    }
}
