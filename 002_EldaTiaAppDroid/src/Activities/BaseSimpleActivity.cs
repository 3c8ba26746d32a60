/*
 * Base for simple full-screen pages without a drawer. OnCreate sets the homepage layout and builds
 * a toolbar inside the header frame with its buttons and card hidden. It then looks up the content
 * frame and the loading and progress views used by the base class. While resumed, it listens to
 * the view model's loading, message, URL, app-not-supported and upload-progress events, removes
 * them on pause, and calls ViewModel.Refresh after resuming. Subclasses inflate their own layout
 * into frameLayout and reveal the back button or set a title as needed.
 */
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Views;
using AnalyticsTrack.SDK.Enums;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.DrawerLayout.Widget;
using System;

namespace EldaTia.App.Droid.Activities
{
    public class BaseSimpleActivity<T> : BaseActivity<T> where T : JustViewModelBase
    {
        protected FrameLayout frameTestataTopLayout;

        protected ImageView _rightToolbarButton;
        protected ImageView _leftToolbarButton;
        TextView _titleToolbarTextView;

        protected FrameLayout frameLayout;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.homepage);

            // Must run after SetContentView, because it looks up views that belong to the homepage
            // layout.
            initHeaderView();

            frameLayout = (FrameLayout)FindViewById(Resource.Id.homepage_layoutFrame); //first
            progressContentView = FindViewById(Resource.Id.activity_drawer_layout_loadingFrame);
            progressBarHorizontal = FindViewById<ProgressBar>(Resource.Id.progress_bar_true);
            progressBarHorizontal.Visibility = ViewStates.Gone;
            textProgressView = (TextView)FindViewById(Resource.Id.activity_drawer_layout_textLoadingView);
            coordinateLayout = FindViewById<CoordinatorLayout>(Resource.Id.coordinator_layout);

            hideSoftKeyboard();
        }

        public void hideSoftKeyboard()
        {
            // Only acts when a view has focus, since hiding the keyboard needs that view's window
            // token.
            if (CurrentFocus != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }
        }

        protected void initHeaderView()
        {
            frameTestataTopLayout = (FrameLayout)FindViewById(Resource.Id.activity_header_layoutFrame);

            var toolbarInclude = this.LayoutInflater.Inflate(Resource.Layout.toolbar, frameTestataTopLayout);
            _rightToolbarButton = (ImageView)FindViewById(Resource.Id.toolbar_rightImage);

            _leftToolbarButton = (ImageButton)FindViewById(Resource.Id.toolbar_leftBtn);
            _leftToolbarButton.SetImageResource(Resource.Drawable.back);
            _leftToolbarButton.Click += LeftToolbarButtonClick;

            // Both toolbar buttons start hidden. Subclasses show the back button when they want
            // it, as ChangePasswordActivity does.
            _leftToolbarButton.Visibility = ViewStates.Gone;
            _rightToolbarButton.Visibility = ViewStates.Gone;

            var cardToolbar = FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.toolbar_cardView);
            cardToolbar.Visibility = ViewStates.Gone;

            _titleToolbarTextView = (TextView)FindViewById(Resource.Id.toolbar_titleTextView);
            var font = Typeface.CreateFromAsset(Assets, "Fonts/RobotoSlab_Regular.ttf");
            _titleToolbarTextView.Typeface = font;
        }

        protected override void OnResume()
        {
            ViewModel.OnLoadingStart += ShowUILoadingIndicator;
            ViewModel.OnLoadingEnd += HideUILoadingIndicator;
            ViewModel.OnDefaultMessage += ShowDroidDefaultNotification;
            ViewModel.OnAlertMessage += ShowAlertMessageNotification;
            ViewModel.OnDefaultMessageThreeAction += ShowDroidDefaultNotificationThreeAction;
            ViewModel.OnOpenUrlRequest += HandleOpenUrlRequest;
            ViewModel.OnAppNotSupportedRequest += HandleAppNotSuppertedInvoked;

            ViewModel.OnUploadProgressStart += HandleProgressBarStart;
            ViewModel.OnUploadProgressUpdate += HandleProgressBarUpdate;
            ViewModel.OnUploadProgressEnd += HandleProgressBarEnd;

            base.OnResume();
            // Refresh runs after the handlers are attached and base.OnResume has finished, so
            // loading or message events it raises reach this activity.
            ViewModel.Refresh();
        }

        protected override void OnPause()
        {
            base.OnPause();

            ViewModel.OnLoadingStart -= ShowUILoadingIndicator;
            ViewModel.OnLoadingEnd -= HideUILoadingIndicator;
            ViewModel.OnDefaultMessage -= ShowDroidDefaultNotification;
            ViewModel.OnAlertMessage -= ShowAlertMessageNotification;
            ViewModel.OnDefaultMessageThreeAction -= ShowDroidDefaultNotificationThreeAction;
            ViewModel.OnOpenUrlRequest -= HandleOpenUrlRequest;
            ViewModel.OnAppNotSupportedRequest -= HandleAppNotSuppertedInvoked;
            ViewModel.OnUploadProgressStart -= HandleProgressBarStart;
            ViewModel.OnUploadProgressUpdate -= HandleProgressBarUpdate;
            ViewModel.OnUploadProgressEnd -= HandleProgressBarEnd;
        }

        public void SetToolbarTitle(string title)
        {
            // A title view that was hidden is shown again before its text is set.
            if (_titleToolbarTextView.Visibility == ViewStates.Gone)
                _titleToolbarTextView.Visibility = ViewStates.Visible;
            _titleToolbarTextView.Text = title;
        }

        public void GoToLoginPage()
        {
            ViewModel.NavigateTo<LoginViewModel>();
        }

        void HandleOpenUrlRequest(string url)
        {
            // If parsing fails or no activity can open the URI, the exception is caught, an error
            // dialog is shown on the UI thread and the error is sent to analytics.
            try
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
            }
            catch (Exception ex)
            {
                RunOnUiThread(() => ShowDroidDefaultNotification(GetString(Resource.String.alert_error), GetString(Resource.String.yes), GetString(Resource.String.error_url_not_supported)));
                Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsLevels.Error);
            }
        }

        void HandleAppNotSuppertedInvoked(bool needToLogout)
        {
            // Shows an update-required dialog. Its confirm action first logs out when asked to,
            // then opens this package's store page through a market URI. If nothing can handle
            // that URI, the error dialog appears instead.
            RunOnUiThread(() => ShowDroidDefaultNotification(GetString(Resource.String.manutenzione_obbligatoria_title), GetString(Resource.String.message_app_upgrade_required), GetString(Resource.String.update_question), null, () =>
            {
                if (needToLogout)
                    ViewModel.Logout(true);

                HandleOpenUrlRequest(@"market://details?id=" + PackageName);
            }));
        }

        void LeftToolbarButtonClick(object sender, EventArgs e)
        {
            // The back button closes through the view model rather than finishing the activity
            // directly.
            ViewModel.CloseViewModel();
        }
    }
}
