using Android;
using Android.App;
using Android.Content.PM;
using Android.Gms.Vision;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.Content;

namespace EldaTia.App.Droid.Src.Scanner
{
    /// <summary>
    /// Starts the camera preview on the scanner's surface once it exists and stops it when the
    /// surface goes away.
    /// </summary>
    public class CameraPreviewCallback : Java.Lang.Object, ISurfaceHolderCallback
    {
        private Activity activity;
        private CameraSource cameraSource;

        public CameraPreviewCallback(Activity activity, CameraSource cameraSource)
        {
            this.activity = activity;
            this.cameraSource = cameraSource;
        }

        /// <summary>
        /// Without camera permission the preview is not started; the scanner asks for the
        /// permission before it builds the surface.
        /// </summary>
        public void SurfaceCreated(ISurfaceHolder holder)
        {
            if (ContextCompat.CheckSelfPermission(activity, Manifest.Permission.Camera) != Permission.Granted)
                return;

            cameraSource.Start(holder);
        }

        public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
        {
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            cameraSource.Stop();
        }
    }
}
