/*
 * Builds the custom header for the drawer-based intro screens. It hides the standard toolbar and
 * inflates a toolbar layout into the header frame. It then wires the left button to open the
 * drawer, the sync icon to a data sync, the user-name area to the profile page and the animated
 * bell to the notification list. The view model's close-all and logout events are subscribed in
 * OnCreate and removed in OnDestroy, so a destroyed activity no longer reacts to them. The two
 * badge methods post their work to the UI thread, so any thread can call them once initHeaderView
 * has found their views.
 */
using System.Timers;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Views;
using System.Globalization;
using Android.Graphics;
using AnalyticsTrack.SDK.Enums;
using Android.Media;
using Android.Content;

namespace EldaTia.App.Droid.Activities
{
    public class BaseJustIntroActivity<T> : BaseDrawerActivity<T> where T : JustViewModelBase
    {
        ImageView _rightToolbarImage;
        /// <summary>
        /// Assigning through this property also makes the image visible. initHeaderView writes the
        /// backing field directly, so there the view keeps whatever visibility the layout gives it.
        /// </summary>
        protected ImageView rightToolbarImage
        {
            get => _rightToolbarImage;
            set
            {
                _rightToolbarImage = value;
                _rightToolbarImage.Visibility = ViewStates.Visible;
            }
        }
        protected ImageButton leftToolbarButton;
        protected IconTextView syncIcon;

        private TextInfo myTI = new CultureInfo("it-IT", false).TextInfo;

        private Com.Airbnb.Lottie.LottieAnimationView notificationBell;
        private TextView notificationCount;

        private TextView badgeTutorialNotification;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ViewModel.OnCloseAllActivitiesInvoke += CloseActivity;
            ViewModel.OnLogoutInvoke += GoToLoginPage;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            //*NOTE*
            //lo cambio perchè ranodmicamente succedeva che lanciando una notifica veniva notificata all'activity ormai distrutta e faceva crash 
            //e lo cambio perchè da problemi con mvx.bind in java.lang.IllegalArgumentException: The provided instance is out of date. It's likely that the parent Activity was destroyed.
            ViewModel.OnCloseAllActivitiesInvoke -= CloseActivity;
            ViewModel.OnLogoutInvoke -= GoToLoginPage;
        }

        protected override void initHeaderView()
        {
            base.initHeaderView();

            // Invisible, not Gone, so the base toolbar still takes its space. The header the user
            // sees is the one inflated into frameTestataTopLayout below.
            toolbar.Visibility = ViewStates.Invisible;

            // Inflating with a root attaches the toolbar layout to frameTestataTopLayout, which is
            // why the FindViewById calls that follow can resolve its children from the activity.
            var toolbarInclude = this.LayoutInflater.Inflate(Resource.Layout.toolbar, frameTestataTopLayout);
            _rightToolbarImage = FindViewById<ImageView>(Resource.Id.toolbar_rightImage);

            leftToolbarButton = FindViewById<ImageButton>(Resource.Id.toolbar_leftBtn);

            var font = Typeface.CreateFromAsset(Assets, "Fonts/RobotoSlab_Regular.ttf");

            leftToolbarButton.Click += (sender, e) =>
            {
                drawerLayout.OpenDrawer((int)GravityFlags.Left);
            };

            syncIcon = FindViewById<IconTextView>(Resource.Id.toolbar_syncIcon);
            syncIcon.Click += (sender, e) =>
            {
                ViewModel.SyncData(false, true, true, true, true);
            };

            notificationCount = FindViewById<TextView>(Resource.Id.toolbar_notificationCountTextView);
            badgeTutorialNotification = FindViewById<TextView>(Resource.Id.tip_message);
            notificationBell = FindViewById<Com.Airbnb.Lottie.LottieAnimationView>(Resource.Id.toolbar_rightImage_animated);
            notificationBell.SetAnimation("bell.json");
            // Each PlayAnimation call runs the bell once and then repeats it three more times,
            // rather than looping.
            notificationBell.RepeatCount = 3;

            var nomeUtenteLinearLayout = FindViewById<LinearLayout>(Resource.Id.toolbar_nomeutenteLinearLayout);
            nomeUtenteLinearLayout.Click += (sender, e) =>
            {
                ViewModel.GoToProfilePage();
            };

            notificationBell.Click += (sender, e) =>
            {
                ViewModel.GoToNotificationListPage();
            };
        }

        /// <summary>
        /// Counts of 10 or more are shown as "9+" (12 becomes "9+", 4 stays "4"). A zero or
        /// negative count only hides the badge and does not play the bell.
        /// </summary>
        public void showNotificationAlert(int count)
        {
            RunOnUiThread(() =>
            {
                if (count > 0)
                {
                    notificationBell.PlayAnimation();
                    notificationCount.Text = (count >= 10 ? "9+" : count.ToString());
                    showView(notificationCount);
                }
                else
                {
                    hideView(notificationCount);
                }
            });
        }

        /// <summary>
        /// Same badge rule as showNotificationAlert, applied to the tutorial tip badge and with no
        /// animation.
        /// </summary>
        public void showBadgeTutorialNotification(int count)
        {
            RunOnUiThread(() =>
            {
                if (count > 0)
                {
                    badgeTutorialNotification.Text = (count >= 10 ? "9+" : count.ToString());
                    showView(badgeTutorialNotification);
                }
                else
                {
                    hideView(badgeTutorialNotification);
                }
            });
        }


        //Event methods

        void CloseActivity()
        {
            // Handler for the view model's close-all event, so every subscribed activity of this
            // type finishes itself.
            Finish();
        }

        void GoToLoginPage()
        {
            // Handler for the view model's logout event; it navigates to the login screen.
            ViewModel.NavigateTo<LoginViewModel>();
        }
    }
}
