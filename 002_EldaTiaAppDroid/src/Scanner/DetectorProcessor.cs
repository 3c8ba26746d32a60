using System;
using Android.App;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;

namespace EldaTia.App.Droid.Src.Scanner
{
    /// <summary>
    /// Receives what the barcode detector finds in the camera frames and reports the first QR
    /// code of each frame through OnDetectQrCode, on the UI thread.
    /// </summary>
    public class DetectorProcessor : Java.Lang.Object, Detector.IProcessor
    {
        private Activity activity;

        /// <summary>
        /// Raised once per frame that holds a code, so a code kept in view is reported again on
        /// later frames; handlers that want one result unsubscribe after the first.
        /// </summary>
        public event EventHandler<string> OnDetectQrCode;

        public DetectorProcessor(Activity activity)
        {
            this.activity = activity;
        }

        public void ReceiveDetections(Detector.Detections detections)
        {
            var items = detections.DetectedItems;
            if (items == null || items.Size() == 0)
                return;

            var barcode = items.ValueAt(0) as Barcode;
            if (barcode == null || string.IsNullOrEmpty(barcode.RawValue))
                return;

            var value = barcode.RawValue;
            activity.RunOnUiThread(() => OnDetectQrCode?.Invoke(this, value));
        }

        public void Release()
        {
        }
    }
}
