/*
 * Base activity for screens that share a side navigation drawer, a toolbar, a loading area and a
 * floating button, with the view model type chosen by each subclass. OnCreate inflates the drawer
 * layout, lets initHeaderView set up the toolbar, then wires the drawer toggle, the header tap and
 * the menu handler. OnResume subscribes the view model's loading, message, URL, upgrade and
 * upload-progress events and OnPause removes them, so they are live only while the screen is in
 * the foreground. OnResume also decides whether the saved session is still valid, using the
 * background timestamp that OnPause stores. Drawer menu taps are checked against feature switches
 * and the OS level before the view model navigates.
 */
using System;
using Android;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.DrawerLayout.Widget;
using AnalyticsTrack.SDK.Enums;
using Android.Net;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Google.Android.Material.Navigation;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Src.Views;
using Task = System.Threading.Tasks.Task;
using Analytics = EldaTia.App.Core.Utilities.Analytics;
using AppCompatEditText = AndroidX.AppCompat.Widget.AppCompatEditText;
using ActionMenuView = AndroidX.AppCompat.Widget.ActionMenuView;
using Exception = System.Exception;
using Android.Gms.Tasks;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Generic over the view model so every drawer screen gets a typed ViewModel with the same
    /// navigation, logout and page methods used below.
    /// </summary>
    public class BaseDrawerActivity<T> : BaseActivity<T> where T : JustViewModelBase
    {
        #region DrawerLayouts

        /// <summary>
        /// Root drawer container, looked up in OnCreate; menu handling closes it after every
        /// selection.
        /// </summary>
        protected DrawerLayout drawerLayout;
        /// <summary>
        /// Links the toolbar's navigation icon to the drawer. It is built in OnCreate after
        /// initHeaderView, so the toolbar already exists.
        /// </summary>
        protected ActionBarDrawerToggle drawerToggle;

        #endregion
        #region Main Layout

        /// <summary>
        /// Main content container found in OnCreate, for subclasses to fill.
        /// </summary>
        protected FrameLayout frameLayout;
        #endregion

        #region ToolBar

        /// <summary>
        /// Layout at the top of the screen, looked up by initHeaderView.
        /// </summary>
        protected FrameLayout frameTestataTopLayout;
        /// <summary>
        /// Assigned in initHeaderView. OnCreate and activateUIEditMode use it without a null check,
        /// so an override of initHeaderView must still set it.
        /// </summary>
        protected AndroidX.AppCompat.Widget.Toolbar toolbar;
        /// <summary>
        /// Toolbar title view. It starts empty and uses the RobotoSlab font set in initHeaderView.
        /// </summary>
        protected TextView titleToolbar;

        #endregion

        #region floating action button

        /// <summary>
        /// Shared floating button. It is hidden in OnCreate until a subclass calls ShowFab.
        /// </summary>
        protected FloatingActionButton fab;

        #endregion

        #region Lifecycle

        /// <summary>
        /// The order matters: the content view must be set before any FindViewById, and
        /// initHeaderView must run before the ActionBarDrawerToggle is built so the toggle gets a
        /// real toolbar.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Every view ID looked up below must exist in this layout, because the results are
            // used without null checks.
            SetContentView(Resource.Layout.drawer_activity);

            // Virtual, so subclasses can change the toolbar setup before the drawer toggle is
            // attached to it.
            initHeaderView();

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
            frameLayout = (FrameLayout)FindViewById(Resource.Id.main_content);
            coordinateLayout = FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout);
                    
            NavigationView navigationView = FindViewById<NavigationView>(Resource.Id.nav_view);

            // One handler serves every menu item; the switch in
            // NavigationView_NavigationItemSelected routes by item ID.
            navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;

            //Drawer Header Button
            var header = navigationView.GetHeaderView(0);

            // Only the first header view (index 0) is wired; tapping it asks the view model to
            // open the main page.
            header.Click += (sender, e) =>
            {
                ViewModel.GoToMainPage();
            };

            // The two string resources are the accessibility descriptions for the open and closed
            // drawer states.
            drawerToggle = new ActionBarDrawerToggle(
                this,                         /* host Activity */
                drawerLayout,                /* DrawerLayout object */
                toolbar,
                Resource.String.drawer_open,  /* "open drawer" description */
                Resource.String.drawer_close  /* "close drawer" description */
                );

            // Matches the toggle's icon to the drawer's current open or closed state right after
            // it is created.
            drawerToggle.SyncState();

            //ProgessBar

            progressContentView = FindViewById(Resource.Id.progress_content);
            // The horizontal bar stays hidden until an upload-progress event from the view model
            // shows it.
            progressBarHorizontal = FindViewById<ProgressBar>(Resource.Id.progressBar);
            progressBarHorizontal.Visibility = ViewStates.Gone;
            textProgressView = FindViewById<TextView>(Resource.Id.txtProgressView);
            // Default text for the loading area, set once here.
            textProgressView.Text = GetString(Resource.String.message_loading_content);


            fab = (FloatingActionButton)FindViewById(Resource.Id.fab_layout);
            // Hidden at start; a screen that needs the button shows it with ShowFab.
            fab.Visibility = ViewStates.Gone;

            // Closes any keyboard left open by the focused view when the activity is created.
            hideSoftKeyboard();

            ((TextView)FindViewById(Resource.Id.test_phase_view)).Visibility = ViewStates.Gone;

        }

        /// <summary>
        /// Overridable hook with an empty body; subclasses can put their text setup here.
        /// </summary>
        public virtual void TranslateView()
        {
          
        }


        /// <summary>
        /// Does nothing when no view has focus, because hiding the keyboard needs the focused
        /// view's window token. A flags value of 0 means no extra hide options.
        /// </summary>
        public void hideSoftKeyboard()
        {
            if (CurrentFocus != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, 0);
            }
        }

        /// <summary>
        /// Switches the toolbar to the primary colour with white title, navigation icon and action
        /// text, and darkens the status bar to match.
        /// </summary>
        public void activateUIEditMode()
        {
            toolbar.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.colorPrimary)));
            titleToolbar.SetTextColor(Color.White);

			JustScreen.DarkenStatusBar(this, Resource.Color.colorPrimary);

			// Some screens have no navigation icon, so the tint is applied only when one exists.
			// SrcIn blending repaints the icon's visible pixels white and keeps its shape.
			if (toolbar.NavigationIcon != null)
            {
                toolbar.NavigationIcon.SetColorFilter(
                    BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat((int)Android.Graphics.Color.White, BlendModeCompat.SrcIn));
            }

			// Posted so it runs after the toolbar has laid out its children; before that, the
			// action menu view and its item views may not exist yet.
			toolbar.Post(new Action(() =>
			{
				for (int i = 0; i < toolbar.ChildCount; i++)
				{
					View toolbarChild = toolbar.GetChildAt(i);
					if (toolbarChild is ActionMenuView)
					{
						var actionMenuView = ((ActionMenuView)toolbarChild);
						// A second post, because the items inside the action menu view are added
						// in a later layout pass than the menu view itself.
						actionMenuView.Post(new Action(() =>
						{
							for (int j = 0; j < actionMenuView.ChildCount; j++)
							{
								var menuItemChild = actionMenuView.GetChildAt(j);
								// Only text-capable action item views are recoloured; other
								// children, such as the overflow button, keep their colour.
								if (menuItemChild is ActionMenuItemView)
								{
									var actionMenuItemView = ((ActionMenuItemView)menuItemChild);
									actionMenuItemView.SetTextColor(Color.White);
								}
							}
						}));

					}
				}}));
        }


        /// <summary>
        /// Every += here adds a new delegate. OnPause removes the same handlers, so a pause/resume
        /// cycle never stacks duplicate callbacks or calls into a paused screen.
        /// </summary>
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

            // The handlers are attached before base.OnResume, so events raised during the base
            // resume already reach this screen.
            base.OnResume();

            // When no preferences object is loaded, the session check is skipped and no login or
            // logout happens.
            if (AppManager.Instance.JustUserPreferences != null)
            {
                // IsNotFirstInstallation is nullable; both null and false fall to the logout
                // branch below, so a first run always starts logged out.
                if (AppManager.Instance.JustUserPreferences.IsNotFirstInstallation != null && AppManager.Instance.JustUserPreferences.IsNotFirstInstallation == true)
                {
                    if (!string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.Password))
                    {
                        // Both timestamps are milliseconds since DateTime.MinValue in local time,
                        // so their difference is the time spent in the background. ExpiresIn is in
                        // seconds, so it is scaled to milliseconds. Example: ExpiresIn 1800 gives
                        // 1,800,000 ms; if the background time was saved 2,000,000 ms ago, the
                        // elapsed value is larger and TryLogout runs.
                        double currentTimeStamp = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                        double appGoInBackgroundTimeStamp = AppManager.Instance.JustUserPreferences.AppGoInBackgroundTime;
                        double elapsedTimeStamp = currentTimeStamp - appGoInBackgroundTimeStamp;
                        double loginValidityTimeSpan = AppManager.Instance.JustUserPreferences.ExpiresIn * 1000;
                        // Strictly greater: an elapsed time equal to the validity span still
                        // counts as a valid session.
                        if (elapsedTimeStamp > loginValidityTimeSpan)
                        {
                            ViewModel.TryLogout();
                        }
                        else
                        {
                            // Setting isLogged makes OnPause record the next background time,
                            // which is what the next resume compares against.
                            StaticConf.isLogged = true;
                            StaticConf.isLoginSkipped = true;

                            // Started on a pool thread and not awaited, so the resume continues
                            // without waiting for the cloud URL check.
                            Task.Run(() =>
                            {
                                ViewModel.CheckCloudUrlAsync();
                            });

                            //only one time
                            if (StaticConf.isFirstOpenApp)
                            {
                                Task.Run(() =>
                                {
                                    AppManager.Instance.WebApiHelper.RegisterDevice();
                                });
                                StaticConf.isFirstOpenApp = false;
                            }

#pragma warning disable CS4014
                            this.ViewModel.Refresh();
#pragma warning restore CS4014

                        }
                    }
                    else
                    {
                        // A stored login with no password is treated as no session.
                        ViewModel.Logout();
                    }
                }
                else
                {
                    ViewModel.Logout();
                }
            }
        }

        protected override void OnPause()
        {
            // The handlers are removed after base.OnPause, the reverse of the order used in
            // OnResume.
            base.OnPause();

            ViewModel.OnLoadingStart -= ShowUILoadingIndicator;
            ViewModel.OnLoadingEnd -= HideUILoadingIndicator;
            ViewModel.OnDefaultMessage -= ShowDroidDefaultNotification;
            ViewModel.OnAlertMessage -= ShowAlertMessageNotification;
            ViewModel.OnDefaultMessageThreeAction -= ShowDroidDefaultNotificationThreeAction;

            this.ViewModel.OnOpenUrlRequest -= HandleOpenUrlRequest;
            this.ViewModel.OnAppNotSupportedRequest -= HandleAppNotSuppertedInvoked;

            this.ViewModel.OnUploadProgressStart -= HandleProgressBarStart;
            this.ViewModel.OnUploadProgressUpdate -= HandleProgressBarUpdate;
            this.ViewModel.OnUploadProgressEnd -= HandleProgressBarEnd;

            //save elapsed time aka App Closed (because app is in background)
            if (StaticConf.isLogged)
            {
                // Stored in the same milliseconds-since-MinValue form that OnResume subtracts. It
                // is saved only for a logged-in session, so a logged-out pause leaves the earlier
                // value in place.
                AppManager.Instance.JustUserPreferences.AppGoInBackgroundTime = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
            }
        }

        #endregion

        #region Header

		/// <summary>
		/// Virtual setup of the toolbar and header. OnCreate calls it before building the drawer
		/// toggle, so an override must still assign toolbar and titleToolbar.
		/// </summary>
		protected virtual void initHeaderView()
        {
            toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar_test_phase);

			// The drawer toggle reuses this icon as the toolbar's navigation button.
			toolbar.SetNavigationIcon(Resource.Drawable.menu_icon);
            titleToolbar = (TextView)FindViewById(Resource.Id.tool_bar_title);
            titleToolbar.Text = "";

            // Loads the font from the app's assets on every call; if the file is missing from the
            // assets, the activity fails during OnCreate.
            Typeface tf = Typeface.CreateFromAsset(Assets, "Fonts/RobotoSlab_Regular.ttf");
            titleToolbar.Typeface = tf;

            frameTestataTopLayout = (FrameLayout)FindViewById(Resource.Id.testata_top_layout);
        }
#endregion

        #region Navigation View Action

        /// <summary>
        /// Each gated item checks the feature switch from the synced properties, and most also need
        /// Lollipop (API 21) or later. If the check passes, the back stack is cleared with
        /// PopToRootActivity and the view model navigates. Otherwise a warning is shown. The drawer
        /// closes after every selection, unknown IDs included.
        /// </summary>
        void NavigationView_NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            switch (e.MenuItem.ItemId)
            {
                case Resource.Id.nav_events:
                    // Comparing with true treats a false result the same as a disabled page.
                    if (AppManager.Instance.SyncPropertiesJust.IsEventsAvailable() == true)
                    {
                        // The back stack is cleared before navigating, so the new page opens on
                        // top of the root screen and not on top of the current page.
                        this.PopToRootActivity();
                        ViewModel.NavigateTo<EventsViewModel>();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), GetString(Resource.String.page_not_aviable), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;
                case Resource.Id.nav_special_sales:
                    if (AppManager.Instance.SyncPropertiesJust.IsSpecialSalesAvailable() == true)
                    {
                        this.PopToRootActivity();
                        // With special sales enabled, a second switch picks between the older list
                        // page and the image-based page.
                        if (AppManager.Instance.SyncPropertiesJust.IsUseOldSpecialSalesAvailable())
                        {
                            ViewModel.NavigateTo<SpecialSalesViewModel>();
                        }
                        else
                        {
                            ViewModel.NavigateTo<SpecialSalesImgViewModel>();
                        }
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), GetString(Resource.String.page_not_aviable), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;
                case Resource.Id.nav_recruitments:
                    if (AppManager.Instance.SyncPropertiesJust.IsRecruitmentsAviable() == true)
                    {
                        this.PopToRootActivity();
                        ViewModel.NavigateTo<RecruitmentsViewModel>();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), GetString(Resource.String.page_not_aviable), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;
                case Resource.Id.nav_orders:
                    // The OS level is checked here, but unlike the cases below the warning always
                    // says the page is not available, never that it is unsupported.
                    if (AppManager.Instance.SyncPropertiesJust.IsOrdersAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToOrdersPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), GetString(Resource.String.page_not_aviable), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_party_clienti_appuntamenti:
                    // The party, customer and appointment entries all depend on the same feature
                    // switch.
                    if (AppManager.Instance.SyncPropertiesJust.IsPartyClientiAppuntamentiAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToParties();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            // The warning names the cause: below Lollipop it reports the page as
                            // unsupported; on a newer OS it reports that the feature is switched
                            // off.
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_clienti:
                    // Shares the party switch: switching it off disables this entry and the two
                    // next to it together.
                    if (AppManager.Instance.SyncPropertiesJust.IsPartyClientiAppuntamentiAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToClientiPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_appuntamenti:
                    // Same switch and OS rule as the two entries above.
                    if (AppManager.Instance.SyncPropertiesJust.IsPartyClientiAppuntamentiAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToAppuntamentiPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;
                case Resource.Id.nav_statistiche:
                    // Uses the same two-condition pattern as the pages above, with its own switch.
                    if (AppManager.Instance.SyncPropertiesJust.IsStatisticheAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToStatisticsPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_individuazioni:
                    // Same pattern, with its own switch.
                    if (AppManager.Instance.SyncPropertiesJust.IsIndividuazioniAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToIndividuazioniPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_miei_documenti:
                    // Same pattern, with its own switch.
                    if (AppManager.Instance.SyncPropertiesJust.IsMieiDocumentiAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToIMieiDocumentiPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_survey:
                    // Same pattern, with its own switch.
                    if (AppManager.Instance.SyncPropertiesJust.IsSurveyAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToSurveyPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_meeting:
                    // Same pattern, with its own switch.
                    if (AppManager.Instance.SyncPropertiesJust.IsMeetingAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToMeetingPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                // Not gated: the tutorial opens on any OS and with any switch values.
                case Resource.Id.nav_tutorial:
                    this.PopToRootActivity();
                    this.ViewModel.ShowViewModel<TutorialViewModel>();
                    break;
                case Resource.Id.nav_logout:
                    // Logging out needs confirmation; only the positive button calls TryLogout,
                    // and the negative button just closes the dialog.
                    RunOnUiThread(() =>
                    {
                        ShowDroidDefaultNotification(GetString(Resource.String.logout_title), GetString(Resource.String.request_to_logout_confirm), GetString(Resource.String.ok_title), GetString(Resource.String.no_title), () => 
                        { 
                            ViewModel.TryLogout(); 
                        });
                    });
                    break;
                // Settings is not gated either.
                case Resource.Id.nav_settings:
                    this.PopToRootActivity();
                    ViewModel.NavigateTo<SettingsViewModel>();
                    break;
                case Resource.Id.nav_info_products:
                    // Same switch-and-OS pattern as the other pages.
                    if (AppManager.Instance.SyncPropertiesJust.IsInfoProductsAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        ViewModel.GoToInfoProductsPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_digital_badge:
                    // Same switch-and-OS pattern as the other pages.
                    if (AppManager.Instance.SyncPropertiesJust.IsDigitalBadgeAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        this.ViewModel.GoToDigitalCardPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;

                case Resource.Id.nav_confirm_orders:
                    // This entry is gated by the IsTratteAvailable switch, not one named after
                    // confirmed orders.
                    if (AppManager.Instance.SyncPropertiesJust.IsTratteAvailable() == true && (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop)
                    {
                        this.PopToRootActivity();
                        this.ViewModel.GoToConfirmOrdersPage();
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowAlertMessageNotification(GetString(Resource.String.page_not_enabled), ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Lollipop ? GetString(Resource.String.page_not_aviable) : GetString(Resource.String.page_not_supported)), LanguageKeys.MessageType.Warning);
                        });
                    }
                    break;
            }

            // Runs after every case, including blocked pages and the logout prompt, so the menu
            // never stays open over the next screen or dialog.
            drawerLayout.CloseDrawers();
        }

        #endregion

        #region FAB button methods

        #region Animation

        /// <summary>
        /// TranslationYBy adds to the current offset, so calls add up: 120 followed by -120 puts
        /// the button back where it started.
        /// </summary>
        public void MoveFab(float translateY)
        {
            fab.Animate().TranslationYBy(translateY).Start();
        }

        public void ShowFab()
        {
            // The button type here comes from this app's Views namespace and exposes lowercase
            // show and hide.
            fab.show();
        }

        public void HideFab()
        {
            fab.hide();
        }
        #endregion


		#endregion

		#region Action Request

		/// <summary>
		/// Opens the URL with whatever app handles ACTION_VIEW for it. If none does, or the string
		/// cannot be used, the exception is caught, a generic error dialog is shown and the error
		/// is sent to analytics.
		/// </summary>
		private void HandleOpenUrlRequest(string url)
        {
            try
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
            }
            catch (Exception e)
            {
				// Posted to the UI thread because this handler is subscribed to a view model event
				// and may run on a worker thread.
				RunOnUiThread(() =>
		         {
					 ShowDroidDefaultNotification(GetString(Resource.String.generic_error), GetString(Resource.String.message_unable_to_process_request), GetString(Resource.String.ok_title));
				 });

                Analytics.Track(e.Message, e.Source, e.StackTrace, AnalyticsLevels.Error);
            }
        }
        /// <summary>
        /// Shows a dialog with only an upgrade button (the negative text is null). Tapping it
        /// optionally logs out first, then opens this app's store page through
        /// HandleOpenUrlRequest. If no store app is installed, the error path there shows the
        /// generic error.
        /// </summary>
        private void HandleAppNotSuppertedInvoked(bool needToLogout)
        {
            RunOnUiThread(() =>
            {
                ShowDroidDefaultNotification(GetString(Resource.String.logout_title), GetString(Resource.String.message_app_upgrade_required), GetString(Resource.String.upgrade_title), null, () =>
                {
                    if (needToLogout)
                    {
                        ViewModel.Logout();
                    }
                    // Built from the package name, so the link always points to this same app's
                    // store listing.
                    HandleOpenUrlRequest("market://details?id=" + ApplicationContext.PackageName);
                });
            });
        }

        #endregion

        /// <summary>
        /// Does nothing here. Drawer navigation calls it before every page change, and subclasses
        /// override it to clear their stack back to the root screen.
        /// </summary>
        protected virtual void PopToRootActivity()
        {
        }
    }
}
