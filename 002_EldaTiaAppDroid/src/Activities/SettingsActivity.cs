/*
 * Settings screen: it lists ViewModel.Settings under a header that shows the user's name, initials
 * and profile photo, and sends each tapped row to ViewModel.GoToActionSettings. The photo loads in
 * the background. It is shown if it decodes and is at least IMG_PROFILE_WIDTH pixels wide;
 * otherwise the coloured initials are shown.
 */
using System;
using Android.App;
using Android.OS;
using MvvmCross.Platforms.Android.Views;
using EldaTia.App.Core.ViewModels;
using Android.Widget;
using EldaTia.App.Droid.Activities;
using EldaTia.App.Droid.Views;
using EldaTia.App.Core.Models;
using Android.Graphics;
using EldaTia.App.Droid.Src.Utilities;
using AndroidX.Core.View;
using Android.Content.Res;
using System.Threading.Tasks;
using AndroidX.CardView.Widget;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "SettingsActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SettingsActivity : BasePageActivity<SettingsViewModel>
    {
        private TextView txtNameInc;
        private ListView listSettings;
        private ImageView imgProfile;
        private TextView txtInitials;
        private CardView cardImgProfile;

        /// <summary>
        /// Target size of the profile photo in dp, converted to pixels before scaling. The width is
        /// also the minimum decoded pixel width a photo must have to be shown.
        /// </summary>
        private int IMG_PROFILE_HEIGHT = 133;
        private int IMG_PROFILE_WIDTH = 100;

        public override void TranslateView()
        {
            base.TranslateView();
            titleToolbar.Text = GetString(Resource.String.settings_titolo);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //Inclusione della pagina
            LayoutInflater.Inflate(Resource.Layout.SettingsLayout, frameLayout);

            InitializeUI();
            TranslateView();
            SetHandlers();
        }

        private void SetHandlers()
        {
            // Removing the handler before adding it keeps a single subscription.
            listSettings.ItemClick -= ListSettings_ItemClick;
            listSettings.ItemClick += ListSettings_ItemClick;
        }

        private void ListSettings_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The list has a header view at position 0, so the position is shifted down by one to
            // index the wrapped SettingsAdapter. Example: tapping position 3 opens settings item
            // 2.
            var index = e.Position - 1;
            var adapter = (HeaderViewListAdapter)listSettings.Adapter;
            var itemAdapter = adapter.WrappedAdapter as SettingsAdapter;

            if (listSettings != null)
            {
                Settings item = itemAdapter[index];
                ViewModel.GoToActionSettings(item);
            }
        }

        #region UI
        private void InitializeUI()
        {
            listSettings = FindViewById<ListView>(Resource.Id.list);
            listSettings.Adapter = new SettingsAdapter(this, ViewModel.Settings);
            SetListSettings();

            txtNameInc = FindViewById<TextView>(Resource.Id.txt_name_inc);
            imgProfile = FindViewById<ImageView>(Resource.Id.image_profile);
            txtInitials = FindViewById<TextView>(Resource.Id.initials);
            cardImgProfile = FindViewById<CardView>(Resource.Id.card_photo);

            txtNameInc.Text = ViewModel.GetNameInc();

            SetInitials();
            SetImgProfile();
        }

        private void SetListSettings()
        {
            var header = this.LayoutInflater.Inflate(Resource.Layout.TopSettingsLayout, null, false);
            // Added with isSelectable false, so tapping the header does not select it.
            listSettings.AddHeaderView(header, null, false);
            listSettings.SetFooterDividersEnabled(false);
            listSettings.SetHeaderDividersEnabled(false);
        }

        private void SetImgProfile()
        {
            // Loads the photo on a background task so OnCreate doesn't wait for it; the view
            // changes are posted back with RunOnUiThread.
            Task.Run(async () =>
            {
                await SetProfilePicture();
            });
        }

        private void HidePhoto()
        {
            showView(txtInitials);
            hideView(cardImgProfile);
        }

        private void ShowPhoto()
        {
            txtInitials.Visibility = Android.Views.ViewStates.Gone;
            cardImgProfile.Visibility = Android.Views.ViewStates.Visible;
        }

        private void SetInitials()
        {
            var initials = ViewModel.GetInitialsInc();
            txtInitials.Text = initials;
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // The tint colour comes from the initials text itself, so the same initials always
                // get the same colour.
                ViewCompat.SetBackgroundTintList(txtInitials, ColorStateList.ValueOf(ColorHelper.GetColorForText(initials)));
            }

        }

        private async Task<byte[]> GetProfilePicture()
        {
            return await ViewModel.LoadImageProfile();
        }

        private async Task SetProfilePicture()
        {
            await GetProfilePicture().ContinueWith(t =>
            {
                var byte_foto = t.Result;
                RunOnUiThread(() =>
                {
                    if (byte_foto != null)
                    {
                        var foto = BitmapFactory.DecodeByteArray(byte_foto, 0, byte_foto.Length);
                        if (foto != null && foto.Width >= IMG_PROFILE_WIDTH)
                        {
                            // Scales the photo to exactly 100x133 dp; passing false as the last
                            // argument turns filtering off.
                            var imgScalata = Bitmap.CreateScaledBitmap(foto, Convert.ToInt32(Math.Ceiling(Src.Images.ImagesUtils.PxFromDp(Resources, IMG_PROFILE_WIDTH))),
                            Convert.ToInt32(Math.Ceiling(Src.Images.ImagesUtils.PxFromDp(Resources, IMG_PROFILE_HEIGHT))), false);

                            imgProfile.SetImageBitmap(imgScalata);
                            imgProfile.SetAdjustViewBounds(true);
                            ShowPhoto();
                        }
                        else
                        {
                            HidePhoto();
                        }
                    }
                    else
                    {
                        HidePhoto();
                    }
                });
            });
        }
        #endregion
    }
}
