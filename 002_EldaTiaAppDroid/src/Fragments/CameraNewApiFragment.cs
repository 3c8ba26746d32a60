using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core;

namespace EldaTia.App.Droid.Src.Fragments
{
    /// <summary>
    /// Camera screen for one recruitment document: the stored photo (if any), the guide template
    /// ("dima") drawn over it, and the shot, gallery and next-template buttons. The hosting
    /// activity sets the public fields before the fragment is added and listens to the events.
    /// </summary>
    public class CameraNewApiFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Raised once the views exist, so dimaImageView can be filled from then on.
        /// </summary>
        public event Action OnFragmentLoaded;
        public event Action OnChangeDimaInvoked;
        /// <summary>
        /// Raised when no picture can be taken with the camera.
        /// </summary>
        public event Action OnCameraError;

        public bool isEditable;
        /// <summary>
        /// File name of the stored photo inside the recruitments folder; empty when there is none.
        /// </summary>
        public string pathImage;
        /// <summary>
        /// Width and height the document photo is wanted at.
        /// </summary>
        public int[] imageSize;
        public bool isVisibleChangeDima;
        public ImageView dimaImageView;

        private ImageView photoImageView;

        public static CameraNewApiFragment NewInstance()
        {
            return new CameraNewApiFragment();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_camera_new_api, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            dimaImageView = view.FindViewById<ImageView>(Resource.Id.cameraDimaImage);
            photoImageView = view.FindViewById<ImageView>(Resource.Id.cameraPhotoImage);
            var shotButton = view.FindViewById<Button>(Resource.Id.cameraShotButton);
            var galleryButton = view.FindViewById<Button>(Resource.Id.cameraGalleryButton);
            var changeDimaButton = view.FindViewById<Button>(Resource.Id.cameraChangeDimaButton);

            changeDimaButton.Visibility = isVisibleChangeDima ? ViewStates.Visible : ViewStates.Gone;
            changeDimaButton.Click += (sender, e) => OnChangeDimaInvoked?.Invoke();

            // A document that can no longer be edited only shows its stored photo.
            shotButton.Visibility = isEditable ? ViewStates.Visible : ViewStates.Gone;
            galleryButton.Visibility = isEditable ? ViewStates.Visible : ViewStates.Gone;

            shotButton.Click += (sender, e) => TakePicture();
            galleryButton.Click += (sender, e) => GoToGallery();

            ShowStoredPhoto();

            OnFragmentLoaded?.Invoke();
        }

        private void ShowStoredPhoto()
        {
            if (string.IsNullOrEmpty(pathImage))
                return;

            var path = System.IO.Path.Combine(AppManager.Instance.FileHelper.GetRecruitmentsPath(), pathImage);
            if (System.IO.File.Exists(path))
            {
                photoImageView.SetImageBitmap(BitmapFactory.DecodeFile(path));
            }
        }

        /// <summary>
        /// Takes a picture with the back camera; a camera that cannot be opened is reported as a
        /// camera error and the activity offers its fallback.
        /// </summary>
        private void TakePicture()
        {
            try
            {
                var camera = Android.Hardware.Camera.Open();
                camera.TakePicture(null, null, new PictureTaken(this));
            }
            catch (Exception)
            {
                OnCameraError?.Invoke();
            }
        }

        /// <summary>
        /// The picture goes to a temporary file whose Uri is handed back to the documents screen
        /// as RESULT_OK; that screen deletes the file once the photo is saved.
        /// </summary>
        private class PictureTaken : Java.Lang.Object, Android.Hardware.Camera.IPictureCallback
        {
            private CameraNewApiFragment fragment;

            public PictureTaken(CameraNewApiFragment fragment)
            {
                this.fragment = fragment;
            }

            public void OnPictureTaken(byte[] data, Android.Hardware.Camera camera)
            {
                camera.Release();
                var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "documento_" + Guid.NewGuid().ToString("N") + ".jpg");
                System.IO.File.WriteAllBytes(path, data);
                var result = new Intent();
                result.SetData(Android.Net.Uri.Parse("file://" + path));
                fragment.Activity.SetResult(Result.Ok, result);
                fragment.Activity.Finish();
            }
        }

        /// <summary>
        /// Hands back to the documents screen asking it to open the gallery for this document.
        /// </summary>
        private void GoToGallery()
        {
            var result = new Intent();
            result.PutExtra("goToGallery", true);
            Activity.SetResult(Result.Ok, result);
            Activity.Finish();
        }
    }
}
