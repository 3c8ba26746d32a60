/*
 * Runs a camera screen that reads QR codes and hands each read to the ViewModel, working in one of
 * two modes picked by ViewModel.IsScanAutobeep. In single-scan mode the first code read closes the
 * screen, and the outcome message is passed back through NotifyQRCodeRead. In continuous mode
 * every code goes to HandleScanContinuouslyResult, outcomes show as snackbars, and an optional
 * once-a-second countdown timer runs. Setup goes from OnCreate through InitilizeUI to the detector
 * and camera source. ViewModel events flow back into the Do* handlers. CloseActivity tears down
 * the torch, the timer and the detector before finishing.
 */
using Android.App;
using System;
using Android.Widget;
using Android.Runtime;
using Android.Content.PM;
using EldaTia.App.Droid.Src.Scanner;
using EldaTia.App.Droid.Src.Views;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Core.Utilities;
using MvvmCross.ViewModels;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using System.Timers;
using EldaTia.App.Core.Models;
using Microsoft.Maui.Devices;
using AnalyticsTrack.SDK.Enums;
using Android.Util;
using Microsoft.Maui.Devices.Sensors;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Locked to portrait, so the preview size is chosen once, against a fixed screen orientation.
    /// </summary>
    [Activity(Label = "Scanner QR", ScreenOrientation = ScreenOrientation.Portrait,
    ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden)]
    public class ScannerQRActivity : BaseSimpleActivity<ScannerQRViewModel>
    {
        /// <summary>
        /// Built for QR only, and fed by cameraSource; it hands results to the DetectorProcessor in
        /// detector.
        /// </summary>
        private Android.Gms.Vision.Barcodes.BarcodeDetector barcodeDetector;
        private Android.Gms.Vision.CameraSource cameraSource;
        /// <summary>
        /// Raises OnDetectQrCode for each decoded value; the handler is removed after the first
        /// read in single-scan mode.
        /// </summary>
        private DetectorProcessor detector;

        private Button flashButton;
        private Button annullaButton;
        private TextView timerTextView;
        private Android.Views.SurfaceView previewSurfaceView;
        /// <summary>
        /// Requested torch state; ClickFlashButton flips it and passes it to SetTorchLight.
        /// </summary>
        private bool isTorchOn;
        /// <summary>
        /// Non-null only while a countdown is running; StopTimer resets it to null.
        /// </summary>
        private System.Timers.Timer _timer;

        /// <summary>
        /// Outcome of a single scan. Cleared before each read, then filled by the ViewModel event
        /// handlers and passed on to NotifyQRCodeRead.
        /// </summary>
        private string _codAzi = null;
        private Guid? _codEvento = null;
        private string _title = string.Empty;
        private string _message = string.Empty;
        private LanguageKeys.MessageType _messageType;

        /// <summary>
        /// Camera id used with CameraManager to list the supported output sizes.
        /// </summary>
        private const string CameraBack = "0";

        /// <summary>
        /// Largest allowed gap between the screen's aspect ratio and a preview size's aspect ratio,
        /// as a long-side to short-side ratio.
        /// </summary>
        private const double ASPECT_TOLERANCE = 0.1f;

        /// <summary>
        /// Cached the first time SetTorchLight finds the camera through reflection, so the lookup
        /// runs only once.
        /// </summary>
        private Android.Hardware.Camera currentCamera;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            isTorchOn = false;

            InitilizeUI(savedInstanceState);
            SetHandlers();

            // The countdown timer only exists in continuous mode.
            if (!ViewModel.IsScanAutobeep)
            {
                CheckTimerUpdate();
            }

            // Starts the ViewModel's location lookup, which includes its GPS check, without
            // waiting for it inside OnCreate.
            Task.Run(() => RunOnUiThread(async () =>
            {
                var location = await ViewModel.GetCurrentLocationWithCheckGpsAsync();
            }));
        }

        /// <summary>
        /// Click handler torch light
        /// </summary>
        private void ClickFlashButton()
        {
            try
            {
                // The flag flips before the torch call, so it keeps the new value even if
                // SetTorchLight fails.
                isTorchOn = !isTorchOn;
                SetTorchLight(isTorchOn);
            }
            catch (Exception ex)
            {
                Core.Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione flashButton.Click", ex.StackTrace, AnalyticsLevels.critical);
            }

            if (isTorchOn)
            {
                flashButton.Text = GetText(Resource.String.activate);
            }
            else
            {
                flashButton.Text = GetText(Resource.String.deactivate);
            }
        }

        /// <summary>
        /// Wires ViewModel events to this activity's handlers. OnDestroy removes them again, except
        /// for OnCloseActivityInvoke, which CloseActivity removes itself.
        /// </summary>
        private void SetHandlers()
        {
            {
                //init view model
                ViewModel.OnCloseActivityInvoke -= CloseActivity;
                // Removed first and then added, so calling SetHandlers more than once still leaves
                // a single subscription.
                ViewModel.OnCloseActivityInvoke += CloseActivity;
                ViewModel.OnGpsServiceDisabled += DoGpsServiceDisabled;

                ViewModel.OnErrorCodeNotValid += DoErrorCodeNotValid;
                ViewModel.OnErrorTragetNotRecognized += DoErrorTargetNotValid;
                ViewModel.OnPartecipatAlreadyExist += DoPartecipatsAlreadyExist;
                ViewModel.OnRegistrationSuccess += DoRegistrationSucces;
                ViewModel.OnCheckTimer += DoCheckTimer;

                //init view event
                flashButton.Click += (_, __) => { ClickFlashButton(); };
                annullaButton.Click += (sender, e) => { OnBackPressed(); };
            }
        }

        #region ViewModel

        private void DoCheckTimer()
        {
            CheckTimerUpdate();
        }

        private void DoRegistrationSucces(EventoPartecipanti evp)
        {
            _codAzi = evp.COD_AZI;
            _codEvento = evp.COD_EVENTO;

            SetMessageAndVibrate(GetText(Resource.String.scan_success), evp.BARCODE_LETTO, LanguageKeys.MessageType.INFO);
        }

        /// <summary>
        /// Shows the duplicate warning. In continuous mode it also resets the timer model and
        /// restarts the countdown.
        /// </summary>
        private void DoPartecipatsAlreadyExist()
        {
            SetMessageAndVibrate(GetText(Resource.String.error), GetText(Resource.String.scan_attendee_already_exist), LanguageKeys.MessageType.WARNING);

            if (!ViewModel.IsScanAutobeep)
            {
                ViewModel.UpdateTimerModel();
                CheckTimerUpdate();
            }
        }

        private void DoErrorTargetNotValid()
        {
            SetMessageAndVibrate(GetText(Resource.String.error), GetText(Resource.String.scan_target_not_valid), LanguageKeys.MessageType.ERROR);
        }

        private void DoErrorCodeNotValid()
        {
            SetMessageAndVibrate(GetText(Resource.String.error), GetText(Resource.String.scan_code_not_valid), LanguageKeys.MessageType.ERROR);
        }

        #endregion

        #region UI
        /// <summary>
        /// Inizializza la UI
        /// </summary>
        private void InitilizeUI(Android.OS.Bundle savedInstanceState)
        {
            // The header bar is hidden so that the scan layout fills the whole frame.
            frameTestataTopLayout.Visibility = Android.Views.ViewStates.Gone;

            //Inclusione della pagina
            LayoutInflater.Inflate(Resource.Layout.ScannerQRLayout, frameLayout);

            previewSurfaceView = FindViewById<Android.Views.SurfaceView>(Resource.Id.surfaceView);
            flashButton = FindViewById<Button>(Resource.Id.flash_button);
            annullaButton = FindViewById<Button>(Resource.Id.annulla_button);
            annullaButton.Text = GetText(Resource.String.close);

            // The frame and timer are set up before the camera, and the camera setup needs
            // previewSurfaceView to be found already.
            InitializeDimaForScan();
            InitializeTimer();
            InitializeDetectorsAndSources(savedInstanceState);
        }

        /// <summary>
        /// Shows the square frame for single scans, or the wider frame for continuous scans; only
        /// one of the two is ever visible.
        /// </summary>
        private void InitializeDimaForScan()
        {
            var box = FindViewById<SquareRelativeLayout>(Resource.Id.box);
            var boxContinuous = FindViewById<RelativeLayout>(Resource.Id.boxContinuous);

            if (ViewModel.IsScanAutobeep)
            {
                box.Visibility = Android.Views.ViewStates.Visible;
                boxContinuous.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                box.Visibility = Android.Views.ViewStates.Gone;
                boxContinuous.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        private void InitializeTimer()
        {
            timerTextView = FindViewById<TextView>(Resource.Id.timer);
            // When a timer model exists, the text starts empty and the first tick fills it in
            // through HandleTimerValueChanged; without one, a fixed hint for the current mode is
            // shown.
            if(ViewModel.Parameters.TimerModel != null)
            {
                timerTextView.Text = string.Empty;
            }
            else if (ViewModel.IsScanAutobeep)
            {
                timerTextView.Text = GetText(Resource.String.standard_scan_format_2);
            }
            else
            {
                timerTextView.Text = GetText(Resource.String.standard_scan_format_1);
            }
            
            timerTextView.Visibility = Android.Views.ViewStates.Visible;
            timerTextView.BringToFront();
            timerTextView.Clickable = true;
        }

        #endregion

        #region Override MEthods

        /// <summary>
        /// The ViewModel can outlive this activity, so its events are unsubscribed here so that it
        /// stops calling handlers on a destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            ViewModel.OnGpsServiceDisabled -= DoGpsServiceDisabled;

            ViewModel.OnErrorCodeNotValid -= DoErrorCodeNotValid;
            ViewModel.OnErrorTragetNotRecognized -= DoErrorTargetNotValid;
            ViewModel.OnPartecipatAlreadyExist -= DoPartecipatsAlreadyExist;
            ViewModel.OnRegistrationSuccess -= DoRegistrationSucces;
            ViewModel.OnCheckTimer -= DoCheckTimer;

            base.OnDestroy();
        }

        #endregion

        #region Timer
        /// <summary>
        /// Does nothing without a timer model. Otherwise it makes sure there is exactly one
        /// OnTimerChanged subscription and one running timer, because StopTimer drops any earlier
        /// timer before the new one starts.
        /// </summary>
        private void CheckTimerUpdate()
        {
            if (ViewModel.Parameters.TimerModel != null)
            {
                ViewModel.OnTimerChanged -= HandleTimerValueChanged;
                ViewModel.OnTimerChanged += HandleTimerValueChanged;

                StopTimer();

                // Reset the timer
                _timer = new System.Timers.Timer();
                // One tick per second. Each tick asks the ViewModel to advance, and the ViewModel
                // reports the new text through OnTimerChanged.
                _timer.Interval = 1000;
                _timer.Elapsed += HandleTimerTick;
                _timer.Start();

            }
        }

        private void HandleTimerTick(object sender, ElapsedEventArgs e)
        {
            ViewModel.UpdateTimer();
        }

        /// <summary>
        /// The null check makes repeat calls harmless; CloseActivity and Uninitialize both call it.
        /// </summary>
        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Elapsed -= HandleTimerTick;
                _timer.Stop();
                _timer = null;
            }
        }


        /// <summary>
        /// Elapsed from System.Timers.Timer runs on a thread-pool thread, so the view is updated on
        /// the UI thread.
        /// </summary>
        private void HandleTimerValueChanged(string text)
        {
            RunOnUiThread(() => {

                // Set the value
                timerTextView.Text = text;
                // Prevent deterioration of the layout
                timerTextView.RequestLayout();
            });
        }
        #endregion

        #region Metodi esterni

        /// <summary>
        /// Imposta un messaggio di notifica tramite snackbar
        /// </summary>
        /// <param name="message"></param>
        private void SetMessageAndVibrate(string title, string message, LanguageKeys.MessageType messageType)
        {
            // In single-scan mode the screen closes right after the read, so the message is stored
            // for NotifyQRCodeRead instead of being shown here.
            if (!ViewModel.IsScanAutobeep)
            {
                ShowAlertMessageNotification(title, message, messageType);
            }
            else
            {
                _title = title;
                _message = message;
                _messageType = messageType;
            }

            // Vibrates in both modes, whether the message is shown now or stored for later.
            Vibration.Vibrate();
        }

        public override void OnBackPressed()
        {
            CloseActivity();
        }

        /// <summary>
        /// Can be reached from the back button, from the annulla button, from the ViewModel and
        /// from a single scan. Unsubscribing first and checking IsFinishing keep the repeat calls
        /// from recursing or finishing twice.
        /// </summary>
        private void CloseActivity()
        {
            ViewModel.OnCloseActivityInvoke -= CloseActivity;

            // The torch is turned off while the camera reference is still usable, before the
            // detector is released.
            SetTorchLight(false);
            StopTimer();
            Uninitialize();

            if (!this.IsFinishing)
                this.Finish();
        }

        private void Uninitialize()
        {
            ViewModel.OnTimerChanged -= HandleTimerValueChanged;

            StopTimer();
            barcodeDetector?.Dispose();
        }

        /// <summary>
        /// Shows a snackbar at the top of the camera preview, coloured by the message type; ERROR,
        /// INFO and WARNING each get a colour, and any other type keeps the default background.
        /// </summary>
        public override void ShowAlertMessageNotification(string title, string message, object messageType, TimeSpan? duration = null, Action? onTapped = null, Action? onDismiss = null)
        {
            // The 0 length is replaced below by SetDuration.
            var snackbar = Google.Android.Material.Snackbar.Snackbar.Make(previewSurfaceView, message, 0);
            var view = snackbar.View;

            // Moves the snackbar to the top by changing the gravity of its FrameLayout layout
            // parameters.
            var snackLayout = view.LayoutParameters as FrameLayout.LayoutParams;
            snackLayout.Gravity = Android.Views.GravityFlags.Top;
            view.LayoutParameters = snackLayout;

            switch (messageType)
            {
                case LanguageKeys.MessageType.ERROR: view.SetBackgroundResource(Resource.Color.error); break;
                case LanguageKeys.MessageType.INFO: view.SetBackgroundResource(Resource.Color.primary); break;
                case LanguageKeys.MessageType.WARNING: view.SetBackgroundResource(Resource.Color.warning); break;
            }

            // Imposta il testo su un massimo di 5 righe
            var textView = view.FindViewById(Resource.Id.snackbar_text) as TextView;
            textView.SetMaxLines(5);
            textView.SetTextColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.white)));

            // Uses duration.Value.Seconds, the seconds part of the TimeSpan, times 1000; with no
            // duration the snackbar shows for 3000 ms.
            if (duration != null)
                snackbar.SetDuration(duration.Value.Seconds * 1000);
            else
                snackbar.SetDuration(3000);

            // Event handlers can run off the UI thread, so showing the snackbar is posted to it.
            RunOnUiThread(() =>
            {
                snackbar.Show();
            });
        }
        #endregion

        #region Scanner

        private void InitializeDetectorsAndSources(Android.OS.Bundle savedInstanceState)
        {
            // Builds the detector, camera source and preview callback only while either one is
            // still missing, so a second call doesn't add a second callback or processor.
            if (cameraSource == null || barcodeDetector == null)
            {
                barcodeDetector = new Android.Gms.Vision.Barcodes.BarcodeDetector.Builder(this)
                    .SetBarcodeFormats(Android.Gms.Vision.Barcodes.BarcodeFormat.QrCode)
                    .Build();

                // The preview size is the supported JPEG size whose shape matches the screen; see
                // GetCameraResolution.
                var resolution = GetCameraResolution(GetAvailableResolutions());

                cameraSource = new Android.Gms.Vision.CameraSource.Builder(this, barcodeDetector)
                    .SetRequestedPreviewSize(resolution.Width, resolution.Height)
                    .SetAutoFocusEnabled(true)
                    .Build();

                // The CameraPreviewCallback owns starting and stopping the camera source when the
                // surface changes.
                previewSurfaceView.Holder.AddCallback(new CameraPreviewCallback(this, cameraSource));

                // The processor is attached last, after the handler is subscribed, so no detection
                // arrives before anything is listening.
                detector = new DetectorProcessor(this);
                detector.OnDetectQrCode += Detector_OnDetectQrCode;
                barcodeDetector.SetProcessor(detector);
            }
        }

        private void Detector_OnDetectQrCode(object sender, string qrCodeValue)
        {
            if (ViewModel.IsScanAutobeep)
            {
                ScanSingleQrCode(qrCodeValue);
            }
            else
            {
                ViewModel.HandleScanContinuouslyResult(qrCodeValue);
            }
        }

        /// <summary>
        /// Handles the single scan: it stops listening so later frames can't start a second
        /// registration, clears the previous outcome, lets the ViewModel process the code, reports
        /// whatever the handlers stored, then closes the screen.
        /// </summary>
        private async void ScanSingleQrCode(string result)
        {
            detector.OnDetectQrCode -= Detector_OnDetectQrCode;

            // Clears the previous outcome so that only values set while this code is handled reach
            // NotifyQRCodeRead; _messageType is not reset here.
            _codAzi = null;
            _codEvento = null;
            _title = string.Empty;
            _message = string.Empty;

            ViewModel.HandleScanSingleResult(result);
            ViewModel.NotifyQRCodeRead(_codAzi, _codEvento, _title, _message, _messageType);

            CloseActivity();
        }

        /// <summary>
        /// Lists the JPEG output sizes that camera "0" reports in its stream configuration map.
        /// </summary>
        public Size[] GetAvailableResolutions()
        {
            var cameraManager = (Android.Hardware.Camera2.CameraManager)GetSystemService(Android.Content.Context.CameraService);
            var characteristics = cameraManager.GetCameraCharacteristics(CameraBack);
            var configurationMap = (Android.Hardware.Camera2.Params.StreamConfigurationMap)characteristics.Get(Android.Hardware.Camera2.CameraCharacteristics.ScalerStreamConfigurationMap);
            var format = (int)Android.Graphics.ImageFormatType.Jpeg;
            var sizes = configurationMap.GetOutputSizes(format);
            return sizes;
        }

        /// <summary>
        /// Keeps the last size within ASPECT_TOLERANCE of the screen ratio, because each match
        /// replaces the one before. With no match it falls back to the first listed size. Example:
        /// a 1080x2340 screen gives a ratio of about 2.17, so 1920x1080 (about 1.78) is rejected.
        /// </summary>
        private Size GetCameraResolution(Size[] availableResolutions)
        {
            Size bestResolution = null;
            var targetRatio = GetTargetRatio();
            double ratioSelect = 0;

            foreach (var resolution in availableResolutions)
            {
                var candidate = GetBestCameraResolution(resolution, targetRatio, ratioSelect);
                if (candidate != null)
                    bestResolution = candidate;
            }

            if (bestResolution == null)
            {
                bestResolution = availableResolutions != null ? availableResolutions[0] : null;
            }

            return bestResolution;
        }

        /// <summary>
        /// Returns the size itself when its long-side to short-side ratio is within tolerance of
        /// the target, otherwise null; the ratioSelect argument is not read.
        /// </summary>
        private Size GetBestCameraResolution(Size resolution, double targetRatio, double ratioSelect)
        {
            Size bestResolution = null;
            double ratio;

            // Dividing the longer side by the shorter one makes the ratio independent of
            // orientation, so it compares with the portrait screen's height-to-width ratio.
            if (resolution.Height > resolution.Width)
            {
                ratio = (double)resolution.Height / resolution.Width;
            }
            else
            {
                ratio = (double)resolution.Width / resolution.Height;
            }

            if (Math.Abs(ratio - targetRatio) <= ASPECT_TOLERANCE)
            {
                bestResolution = resolution;
            }

            return bestResolution;
        }

        /// <summary>
        /// Returns the screen's height divided by its width. It uses the current window metrics on
        /// API 30 and above, and the display's real size on older versions. Example: 2400/1080 ≈
        /// 2.22.
        /// </summary>
        private double GetTargetRatio()
        {
            int width = 0;
            int height = 0;
            var size = new Android.Graphics.Point();

            if ((int)Android.OS.Build.VERSION.SdkInt >= 30)
            {
                var bounds = WindowManager.CurrentWindowMetrics.Bounds;
                width = bounds.Right;
                height = bounds.Bottom;
            }
            else
            {
                WindowManager.DefaultDisplay.GetRealSize(size);
                width = size.X;
                height = size.Y;
            }

            return (double)height / width;
        }

        /// <summary>
        /// Uses Java reflection to find CameraSource's declared field of type
        /// android.hardware.Camera and read the open camera from it. It returns null when no such
        /// field can be read; if several match, the last one read wins.
        /// </summary>
        public Android.Hardware.Camera GetCameraObject(Android.Gms.Vision.CameraSource cameraSource)
        {
            var fields = cameraSource.Class.GetDeclaredFields();
            Android.Hardware.Camera camera = null;

            try
            {
                foreach (var field in fields)
                {
                    if (field.Type.CanonicalName == "android.hardware.Camera")
                    {
                        Console.WriteLine("Camera");
                        // The field is private, so it has to be made accessible before field.Get
                        // can read it.
                        field.Accessible = true;
                        try
                        {
                            camera = (Android.Hardware.Camera)field.Get(cameraSource);
                        }
                        catch (Exception e)
                        {
                            Console.Write(e.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione GetCameraObject", ex.StackTrace, AnalyticsLevels.critical);
            }

            return camera;
        }

        /// <summary>
        /// Turns the torch on or off through the legacy Camera parameters. It returns quietly when
        /// the camera can't be found, and reports any failure to analytics instead of throwing.
        /// </summary>
        private async void SetTorchLight(bool enable)
        {
            try
            {
                if (currentCamera == null)
                {
                    currentCamera = GetCameraObject(cameraSource);
                    if (currentCamera == null)
                        return;
                }

                var parameters = currentCamera.GetParameters();
                // Uses the named torch and off modes rather than positions in the supported list.
                parameters.FlashMode = enable ? Android.Hardware.Camera.Parameters.FlashModeTorch : Android.Hardware.Camera.Parameters.FlashModeOff;
                currentCamera.SetParameters(parameters);
            }
            catch (Exception ex)
            {
                Core.Utilities.Analytics.Track("camera: " + currentCamera.ToString() + "| e.Message: " + ex.Message, GetType().Name + " Funzione SetTorchLight", ex.StackTrace, AnalyticsLevels.critical);
            }
        }

        #endregion
    }
}
