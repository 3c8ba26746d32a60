/*
 * Hosts a camera fragment for a recruitment document and shows a series of images from the view
 * model over it. OnCreate reads the document id, title, editable flag, image path and image size
 * from the Intent. It initialises the view model and copies those values onto a new fragment,
 * which is attached only after the camera permission is granted. The fragment's loaded and change
 * events both pull the next image from the view model into the fragment's image view. A camera
 * error removes the fragment and asks the user how to leave, and one of the choices returns a
 * result flag to the caller.
 */
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Activities;
using EldaTia.App.Droid.Src.Fragments;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using System;

namespace EldaTia.App.Droid.Src.Activities.Camera
{
    [Activity(Label = "Camera2Basic", Icon = "@drawable/icon", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CameraRecruitmentNewApiActivity : BaseSimpleActivity<RecruitmentScannerViewModel>
    {
        /// <summary>
        /// Intent extra keys that callers use when starting this activity. RETURN_ACTIVITY is
        /// different: it is the key of the result extra set when a camera error occurs.
        /// </summary>
        public const String PARAM_DOCUMENTO = "RECLUTAMENTI_DOCUMENTO";
        public const String RECLUTAMENTI_TITLE = "RECLUTAMENTI_DOCUMENTO_TITLE";
        public const String RETURN_ACTIVITY = "goToCameraNative";
        public const String RECLUTAMENTI_EDITABILE = "RECLUTAMENTI_EDITABLE";
        public const String RECLUTAMENTI_PATHIMAGE = "RECLUTAMENTI_PATH_IMAGE";
        public const String RECLUTAMENTI_IMAGESIZE = "RECLUTAMENTI_IMAGESIZE";
        protected Toolbar toolbar;
        protected TextView titleToolbar;
        CameraNewApiFragment _cameraFragment;
        bool isEditable;
        String pathImage = String.Empty;
        int[] imageSize;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_camera_recruitment_new_api);

            //toolbar
            toolbar = FindViewById<Toolbar>(Resource.Id.toolbarContentBase);
            toolbar.SetNavigationIcon(Resource.Drawable.ic_back_black);
            titleToolbar = (TextView)FindViewById(Resource.Id.toolbarTitle);
            titleToolbar.Text = GetText(Resource.String.fragment_detail_title);
            toolbar.SetNavigationIcon(Resource.Drawable.icon_back);
            toolbar.NavigationClick += (sender, e) => Finish();
            // Init must run before HasMoreThanOneDima below, which reads the document state it sets
            // up.
            ViewModel.Init(Intent.GetStringExtra(PARAM_DOCUMENTO));
            titleToolbar.Text = Intent.GetStringExtra(RECLUTAMENTI_TITLE);
            // A missing editable extra defaults to true, so the fragment is read-only only when
            // the caller passes false.
            isEditable = Intent.GetBooleanExtra(RECLUTAMENTI_EDITABILE, true);
            // Missing string or array extras come back as null and are handed to the fragment
            // unchanged.
            pathImage = Intent.GetStringExtra(RECLUTAMENTI_PATHIMAGE);
            imageSize = Intent.GetIntArrayExtra(RECLUTAMENTI_IMAGESIZE);

            // The fragment is configured here but not attached yet; it goes into the container
            // only when the permission result arrives.
            _cameraFragment = CameraNewApiFragment.NewInstance();
            _cameraFragment.isEditable = isEditable;
            _cameraFragment.pathImage = pathImage;
            _cameraFragment.imageSize = imageSize;
            _cameraFragment.isVisibleChangeDima = ViewModel.HasMoreThanOneDima();

            // SubscribeEvents
            _cameraFragment.OnFragmentLoaded += HandleFragmentCreated;
            _cameraFragment.OnChangeDimaInvoked += LoadDima;
            _cameraFragment.OnCameraError += HandleCameraError;

            // The handler is attached before the request below so that it is already in place when
            // the result is raised. A denial shows a toast and closes the activity; a grant puts
            // the fragment into Resource.Id.container.
            OnRequestPermissionResult += (bool success, string permission, int requestCode) =>
            {
                if (!success)
                {
                    Toast.MakeText(this, GetString(Resource.String.lbl_missingPermissionCamera), ToastLength.Long).Show();
                    Finish();
                }
                else
                    SupportFragmentManager.BeginTransaction().Replace(Resource.Id.container, _cameraFragment).Commit();
            };

            // 1000 is the request code that comes back as the handler's requestCode argument,
            // which the handler does not inspect.
            RequestRuntimePermission(Manifest.Permission.Camera, GetString(Resource.String.lbl_permissionCameraTitle), 1000);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // UnsubscribeEvents
            _cameraFragment.OnFragmentLoaded -= HandleFragmentCreated;
            _cameraFragment.OnChangeDimaInvoked -= LoadDima;
            _cameraFragment.OnCameraError -= HandleCameraError;
        }

        /// <summary>
        /// Each call asks the view model for the next image's bytes, decodes them and shows the
        /// result scaled to fit. It needs the fragment's dimaImageView, which is why it first runs
        /// from the fragment's loaded event. GetNextDima must return a non-null array, and bytes
        /// that do not decode to an image give a null bitmap.
        /// </summary>
        void LoadDima()
        {
            var bytesArray = ViewModel.GetNextDima();
            _cameraFragment.dimaImageView.SetImageBitmap(Android.Graphics.BitmapFactory.DecodeByteArray(bytesArray, 0, bytesArray.Length));
            _cameraFragment.dimaImageView.SetScaleType(ImageView.ScaleType.FitCenter);
        }

        protected void HandleFragmentCreated()
        {
            LoadDima();
        }

        protected void HandleCameraError()
        {
            // The fragment is removed first, so the camera preview is off screen before the dialog
            // appears.
            SupportFragmentManager.BeginTransaction().Remove(_cameraFragment).Commit();
            ShowDroidDefaultNotification(GetString(Resource.String.lbl_attention), GetString(Resource.String.lbl_camera_error), GetString(Resource.String.lbl_ok), GetText(Resource.String.fragment_detail_title), () =>
            {
                // Only this first callback sets Result.Ok with RETURN_ACTIVITY true. The second
                // callback closes without setting a result, so the caller sees the default
                // cancelled result.
                var res = new Intent();
                res.PutExtra(RETURN_ACTIVITY, true);
                SetResult(Result.Ok, res);
                Finish();

            }, () =>
            {
                Finish();
            });
        }
    }
}
