// Stands in for Android (Android.Hardware camera, Camera2 and its Params): a back camera that only holds its settings.
using System.Collections.Generic;

namespace Android.Hardware
{
    /// <summary>The old camera API: parameters are kept, nothing is captured.</summary>
    public class Camera : Java.Lang.Object
    {
        Parameters parameters = new Parameters();

        /// <summary>A copy of the current settings, as Android hands out.</summary>
        public Parameters GetParameters() => new Parameters { FlashMode = parameters.FlashMode };

        public void SetParameters(Parameters @params) => parameters = @params;

        public class Parameters : Java.Lang.Object
        {
            public string FlashMode { get; set; } = "off";
            public IList<string> SupportedFlashModes { get; } = new List<string> { "off", "auto", "on", "torch" };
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
