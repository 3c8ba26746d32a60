/*
 * Runs the home screen: a grid of feature cards and a side drawer menu, each entry opening a page
 * through the view model. OnCreate builds the layout into the base class's frameLayout and stores
 * the cards and drawer items in fields. It then connects card presses and view-model events, asks
 * for the notification permission, and handles any notification action carried by the launching
 * intent. OnStart shows or hides each card and menu pair from the availability checks on
 * SyncPropertiesJust and subscribes to the notification counters, and OnStop removes those
 * subscriptions. View-model events with card data or counts are applied to the views through
 * RunOnUiThread.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content.PM;
using AnalyticsTrack.SDK.Enums;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Messaging;
using EldaTia.App.Droid.Src.Views;
using EldaTia.App.Core.Utilities;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System;
using System.Globalization;
using System.Threading;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// SingleTop sends a new intent for an instance already on top to OnNewIntent instead of
    /// creating another one; the filter, with Exported, lets http and https links to the declared
    /// host open this activity.
    /// </summary>
    [Activity(
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        Exported = true,
        Label = "EldaTia"
    )]
    [IntentFilter(
        new[] { Intent.ActionView },
        DataSchemes = new[] { "http", "https" },
        DataHosts = new[] { "deeplink.example" },
        Categories = new[]
        {
            Intent.CategoryDefault,
            Intent.CategoryBrowsable
        }
    )]
    public class MainJust : BaseJustIntroActivity<MainViewModel>
    {
        // Filled by InitCards and written by TranslateView, so it is null until SetUIControls has
        // run in OnCreate.
        private TextView todayTextView;
        // Each card is looked up from home_layout in InitCards; SetCardsAndMenusVisibility toggles
        // them and UpdateCardUI writes their counters.
        private HomeCard partyCard, orderCard, calendarioCard, clientiCard, venditeSpecialiCard, eventiCard, reclutamentiCard,
        statisticheCard, individuazioniCard, mieiDocumentiCard, surveyCard, meetingCard, orderConfirmTracksCard;

        // Drawer entries found by InitMenu; each is paired with a card or stands alone in
        // SetCardsAndMenusVisibility, and menu_help's action view carries the tutorial badge.
        IMenuItem
               menu_statistiche,
               menu_individuazioni,
               menu_mieiDocumenti,
               menu_survey,
               menu_party,
               menu_order,
               menu_appti,
               menu_clienti,
               menu_eventi,
               menu_reclut,
               menu_venspec,
               menu_help,
               menu_meeting,
               menu_infoProducts,
               menu_digitalCard,
               menu_orderConfirm;

        // The order matters: controls first, because SetEventHandlers,
        // handleNotificationActionIntent and TranslateView all use fields that SetUIControls
        // fills.
        protected override void OnCreate(Bundle bundle)
        {
            // The theme has to be set before base.OnCreate so that views created there use it.
            SetTheme(EldaTia.App.Droid.Resource.Style.ThemeJustToolbar);
            base.OnCreate(bundle);

            SetUIControls();
            SetEventHandlers();
            SetNotificationPermissions();
            // Covers a cold start from a notification tap; later taps on a running instance arrive
            // through OnNewIntent.
            handleNotificationActionIntent(Intent);

            TranslateView();
        }

        // The POST_NOTIFICATIONS runtime permission exists only from API 33 (Tiramisu), so older
        // devices return without asking.
        private void SetNotificationPermissions()
        {
            string[] permissions = { Manifest.Permission.PostNotifications };
            if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
                return;
           

            if (CheckSelfPermission(Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                // Request code 0; the user's answer comes back to OnRequestPermissionsResult.
                RequestPermissions(permissions, 0);
            }
        }

        // The results are forwarded to the MAUI Platform helper so that its pending permission
        // requests can complete, and then to the base activity.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // Formats the date as a two-digit day, the full month name and a four-digit year in the
        // current thread culture, and builds the version label.
        public override void TranslateView()
        {
            base.TranslateView();
            var font = Typeface.CreateFromAsset(Assets, "Fonts/RobotoSlab_Regular.ttf");
            todayTextView.Typeface = font;
            todayTextView.Text = GetString(Resource.String.Oggi) + " " + DateTime.Now.ToString("dd MMMM yyyy", Thread.CurrentThread.CurrentCulture);

            // If the version name is "3.2.1" and ServerIsDEV is true, the label is the Versione
            // text followed by "3.2.1-DEV". DEV is checked before TEST, so DEV wins when both are
            // true. A null result becomes "n.d.".
            var currentVersion = GetAppVersion();
            var appVersion = FindViewById<TextView>(EldaTia.App.Droid.Resource.Id.txt_appVersion);
            appVersion.Text = GetString(Resource.String.Versione) 
                + " " 
                + (currentVersion ?? "n.d.") 
                + (StaticConf.SyncServiceNames.ServerIsDEV ? "-DEV" : StaticConf.SyncServiceNames.ServerIsTEST ? "-TEST" : "");
        }

        // OnPropertiesUpdated and OnGpsServiceDisabled are removed before being added, so a
        // repeated call leaves one subscription each; the card handlers and OnCardDataRetreived
        // are only added.
        private void SetEventHandlers()
        {
            ViewModel.OnPropertiesUpdated -= UIUpdate;
            ViewModel.OnPropertiesUpdated += UIUpdate;

            // Where a card has them, its body press opens the list page and its action buttons
            // open creation or secondary pages.
            partyCard.OnCardPressed += () => ViewModel.GoToPartyPage();
            partyCard.OnCardActionPressed += () => ViewModel.GoToChoosePadronaPage();
            partyCard.OnSecondActionButtonPressed += () => ViewModel.GoToSpeedParty();
            orderCard.OnCardPressed += () => ViewModel.GoToOrdersPage();
            orderCard.OnCardActionPressed += () => ViewModel.GoToNewOrder();
            orderCard.OnSecondActionButtonPressed += () => ViewModel.GoToOrderProgram();
            calendarioCard.OnCardPressed += () => ViewModel.GoToAppuntamentiPage();
            calendarioCard.OnCardActionPressed += () => ViewModel.GoToChooseClientePageForAppuntamento();
            clientiCard.OnCardPressed += () => ViewModel.GoToClientiPage();
            clientiCard.OnCardActionPressed += () => ViewModel.GoToCreateNewClientPage();
            venditeSpecialiCard.OnCardPressed += () => ViewModel.GoToSpecialSalesPage();
            eventiCard.OnCardPressed += () => ViewModel.GoToEventsPage();
            eventiCard.OnCardActionPressed += () => ViewModel.GoToCreateEventPage();
            reclutamentiCard.OnCardPressed += () => ViewModel.GoToRecruitmenPage();
            reclutamentiCard.OnCardActionPressed += () => ViewModel.GoToRecruitmenDataPage();
            statisticheCard.OnCardPressed += () => ViewModel.GoToStatisticsPage();
            individuazioniCard.OnCardPressed += () => ViewModel.GoToIndividuazioniPage();
            mieiDocumentiCard.OnCardPressed += () => ViewModel.GoToIMieiDocumentiPage();
            surveyCard.OnCardPressed += () => ViewModel.GoToSurveyPage();
            meetingCard.OnCardPressed += () => ViewModel.GoToMeetingPage();
            orderConfirmTracksCard.OnCardPressed += () => ViewModel.GoToConfirmOrdersPage();
            orderConfirmTracksCard.OnCardActionPressed += () => ViewModel.GoToTrattePage();

            // UpdateCardUI moves the work to the UI thread, so this event may be raised from any
            // thread.
            ViewModel.OnCardDataRetreived += UpdateCardUI;
            ViewModel.OnGpsServiceDisabled -= DoGpsServiceDisabled;
            ViewModel.OnGpsServiceDisabled += DoGpsServiceDisabled;
            // A failed location search only hides the loading indicator; OnDestroy removes this
            // handler and the GPS handler.
            ViewModel.OnAdvanceSearchLocationFailed += HideUILoadingIndicator;
        }

        // The cards must exist before the drawer lookups because InitCards inflates the layout
        // that holds both.
        private void SetUIControls()
        {
            InitCards();

            // The drawer view id is used as spelled in the layout resources.
            var _navigationViewMenu = FindViewById<NavigationView>(EldaTia.App.Droid.Resource.Id.naivationViewMenu);

            InitMenu(_navigationViewMenu);
        }

        // FindItem returns null for an id that is not in the menu; SetCardAndMenuVisibility checks
        // for a null menu, but ShowTutorialBadgeNotification reads menu_help directly.
        private void InitMenu(NavigationView NavView)
        {
            menu_statistiche = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_statistiche);
            menu_individuazioni = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_individuazioni);
            menu_mieiDocumenti = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_mieiDocumenti);
            menu_survey = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_survey);
            menu_party = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_party);
            menu_order = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_order);
            menu_appti = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_appti);
            menu_clienti = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_clienti);
            menu_eventi = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_eventi);
            menu_reclut = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_reclut);
            menu_venspec = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_venspec);
            menu_help = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_help);
            menu_meeting = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_meeting);
            menu_infoProducts = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_infoProducts);
            menu_digitalCard = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_digitalCard);
            menu_orderConfirm = NavView.Menu.FindItem(EldaTia.App.Droid.Resource.Id.menu_orderConfirm);
        }

        private void InitCards()
        {
            // Inflates home_layout into the base class's frameLayout; the FindViewById calls below
            // find nothing until this has run.
            LayoutInflater.Inflate(EldaTia.App.Droid.Resource.Layout.home_layout, frameLayout);
            todayTextView = FindViewById<TextView>(EldaTia.App.Droid.Resource.Id.txt_today);
            partyCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.party_card);
            orderCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.order_card);
            // Both order action buttons start hidden, and only UpdateCardUI shows them, when the
            // card data sets ShowNewOrder or ShowOnlyProgram.
            orderCard.ShowHideActionButton(false);
            orderCard.ShowHideSecondActionButton(false);
            calendarioCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.calendario_card);
            clientiCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.clienti_card);
            venditeSpecialiCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.venditeSpeciali_card);
            eventiCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.eventi_card);
            reclutamentiCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.reclutamenti_card);
            statisticheCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.statistiche_card);
            individuazioniCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.individuazioni_card);
            mieiDocumentiCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.mieidocumenti_card);
            surveyCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.survey_card);
            meetingCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.meeting_card);
            orderConfirmTracksCard = FindViewById<HomeCard>(EldaTia.App.Droid.Resource.Id.orderConfirm_card);
        }

        // Returns the package VersionName, which may be null, or "n.d." if the lookup throws. As a
        // side effect, each call saves the version and the MAUI device platform and OS version
        // through AppUtilities.
        private string GetAppVersion()
        {
            string currentVersion = "-";
            string langSigla = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            try
            {
                var appInfo = PackageManager.GetPackageInfo(PackageName, 0);
                currentVersion = appInfo.VersionName;
                AppManager.Instance.AppUtilities.SaveAppSettings(currentVersion, Microsoft.Maui.Devices.DeviceInfo.Platform.ToString(), Microsoft.Maui.Devices.DeviceInfo.VersionString);

                // A missing version name is only reported; null is returned, and TranslateView
                // replaces it with "n.d.".
                if (currentVersion == null)
                    Analytics.Track("appVersion null", GetType().Name + " Funzione OnCreate", string.Empty, AnalyticsLevels.urgente);
            }
            catch (Exception ex)
            {
                currentVersion = "n.d.";
                // The stack trace is sent with the urgent event, and the fallback string lets the
                // label still render.
                Analytics.Track("Exception appVersion", GetType().Name + " Funzione OnCreate", ex.StackTrace, AnalyticsLevels.urgente);
            }
            return currentVersion;
        }

        // With SingleTop, a notification tap while this screen is on top arrives here, and its
        // action is handled from the new intent passed in.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            handleNotificationActionIntent(intent);
        }

        // Removes the GPS and location-failed handlers so the view model no longer calls into a
        // destroyed activity.
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.OnGpsServiceDisabled -= DoGpsServiceDisabled;
            ViewModel.OnAdvanceSearchLocationFailed -= HideUILoadingIndicator;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Only while a reset code is expected: for a link ending in "/reset/ABC123",
            // LastPathSegment is "ABC123", and that is stored in StaticConf.CodReset. A link with
            // no path or an empty segment leaves it unchanged.
            if (AppManager.Instance.JustUserPreferences.ResetCodeActiveExist)
            {
                var urlIntent = Intent?.Data?.LastPathSegment;
                if(!string.IsNullOrEmpty(urlIntent))
                {
                    StaticConf.CodReset = urlIntent;
                }
            }

            // Hides the order buttons again on every resume, so they stay visible only if fresh
            // card data turns them back on.
            orderCard.ShowHideActionButton(false);
            orderCard.ShowHideSecondActionButton(false);

            // UIUpdate is also the OnPropertiesUpdated handler, so resuming refreshes the screen
            // the same way a view-model update does.
            UIUpdate();
        }

        // Pairs with OnStart, so a stopped screen receives no count events and each start adds
        // exactly one subscription.
        protected override void OnStop()
        {
            base.OnStop();
            ViewModel.OnNotificationCountRetreived -= AnimateBell;
            ViewModel.OnTutorialNotificationCountRetreived -= ShowTutorialBadgeNotification;
        }

        // Visibility is worked out again each time the screen becomes visible, which also
        // recreates the badge action views on the drawer items.
        protected override void OnStart()
        {
            base.OnStart();
            SetCardsAndMenusVisibility();

            // The survey title comes from the view model's text source rather than from Android
            // string resources, the same text the drawer entry uses.
            string titleSurveyCard = ViewModel.TextSource.GetText("SurveyCardText");
            surveyCard.setTitleText(titleSurveyCard);

            ViewModel.OnNotificationCountRetreived += AnimateBell;
            ViewModel.OnTutorialNotificationCountRetreived += ShowTutorialBadgeNotification;
        }

        private void ShowTutorialBadgeNotification(int count)
        {
            // Views may only be changed on the UI thread, and the count event can arrive from
            // elsewhere.
            RunOnUiThread(() =>
            {
                // notification on drawer recorder icon
                var helpMenuView = menu_help.ActionView;
                // The action view exists only after SetMenuWithBadge has run for menu_help in
                // OnStart; until then only the drawer item update below runs.
                if (helpMenuView != null)
                {
                    var helpNotificationText = (TextView)helpMenuView.FindViewById(Resource.Id.notificationBadge);

                    if (count > 0)
                    {
                        showView(helpNotificationText);
                        // The badge is capped at two characters: 3 shows "3" and 12 shows "9+".
                        // Zero or a negative count hides it.
                        helpNotificationText.Text = count >= 10 ? "9+" : count.ToString();
                    }
                    else
                    {
                        hideView(helpNotificationText);
                    }
                }

                // notification on drawer item
                showBadgeTutorialNotification(count);
            });
        }

        // The menu and the card are both optional: a null card is used for drawer-only entries
        // such as help, info products and the digital badge. Gone also removes the card's space
        // from the layout.
        private void SetCardAndMenuVisibility(bool visible, IMenuItem menu, HomeCard card, bool badgeIcon = false, string titleMenu = null, int? iconMenuResource = null)
        {

            if (menu != null)
            {
                menu.SetVisible(visible);
                // Replaces the item's standard row with the custom badge layout, which is given
                // the title and icon passed in.
                if (badgeIcon)
                    SetMenuWithBadge(menu, titleMenu, iconMenuResource);
            }
            if (card != null)
                card.Visibility = visible ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

        }

        /// <summary>
        /// Tutorial: settino of custom menus (Avvisi)
        /// </summary>
        private void SetMenuWithBadge(IMenuItem menu, string titleMenu, int? iconMenuResource)
        {
            // set action view
            menu.SetActionView(Resource.Layout.action_view_menu_nav_drawer);
            // SetActionView inflates a new layout on each call, so any badge shown earlier is
            // discarded and starts hidden below.
            var actionView = menu.ActionView;

            if (actionView != null)
            {

                // set the icon dynamically
                if (iconMenuResource != null)
                {
                    // The resource id is taken from the nullable argument; null keeps the icon
                    // defined in the layout.
                    var menuIcon = (ImageView)actionView.FindViewById(Resource.Id.menuIconNavView);
                    menuIcon.SetImageResource((int)iconMenuResource);
                }

                // set the label dynamically
                if (!string.IsNullOrEmpty(titleMenu))
                {
                    var menuTitle = (TextView)actionView.FindViewById(Resource.Id.menuTitleNavView);
                    menuTitle.Text = titleMenu;
                }

                // The badge stays hidden until a count handler such as
                // ShowTutorialBadgeNotification shows it.
                var notificationAlert = (TextView)actionView.FindViewById(Resource.Id.notificationBadge);
                hideView(notificationAlert);
            }
        }

        // Each feature is shown or hidden as a card and its drawer item together from one
        // availability check, so the two always match.
        private void SetCardsAndMenusVisibility()
        {
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsEventsAvailable(), menu_eventi, eventiCard, true, GetString(Resource.String.Eventi_Title), Resource.Drawable.Menu_Event);
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsRecruitmentsAviable(), menu_reclut, reclutamentiCard, true, GetString(Resource.String.Reclutamenti_Title), Resource.Drawable.Menu_Reclut);
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsSpecialSalesAvailable(), menu_venspec, venditeSpecialiCard, true, GetString(Resource.String.VenditeSpeciali_Title), Resource.Drawable.Menu_VenSpec);

            // Lollipop is API 21. Party, clients and appointments need both that level and the
            // availability flag; orders and tratte also need it. For example, orders are available
            // but the device is on API 19: the order card stays hidden.
            bool partyClientiAppuntamentiEnabled = Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop && ViewModel.SyncPropertiesJust.IsPartyClientiAppuntamentiAvailable();
            // party
            SetCardAndMenuVisibility(partyClientiAppuntamentiEnabled, menu_party, partyCard, true, GetString(Resource.String.party), Resource.Drawable.menu_party);

            // clienti
            SetCardAndMenuVisibility(partyClientiAppuntamentiEnabled, menu_clienti, clientiCard, true, GetString(Resource.String.clienti), Resource.Drawable.Menu_Clienti);

            // appuntamenti
            SetCardAndMenuVisibility(partyClientiAppuntamentiEnabled, menu_appti, calendarioCard, true, GetString(Resource.String.appointment), Resource.Drawable.appointment_icon);

            // ordini
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsOrdersAvailable() && partyClientiAppuntamentiEnabled, menu_order, orderCard, true, GetString(Resource.String.order), Resource.Drawable.menu_orders);

            // tratti
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsTratteAvailable() && partyClientiAppuntamentiEnabled, menu_orderConfirm, orderConfirmTracksCard, true, GetString(Resource.String.OrderConfirmTracks), Resource.Drawable.menu_orderConfirm);

            // Stats 
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsStatisticheAvailable(), menu_statistiche, statisticheCard, true, GetString(Resource.String.statistics), Resource.Drawable.menu_statistiche);

            // Individuazioni 
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsIndividuazioniAvailable(), menu_individuazioni, individuazioniCard, true, GetString(Resource.String.individuazioni), Resource.Drawable.Menu_Individuazioni);

            // Miei Documenti 
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsMieiDocumentiAvailable(), menu_mieiDocumenti, mieiDocumentiCard, true, GetString(Resource.String.MieiDocumenti), Resource.Drawable.menu_documenti);

            // Survey
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsSurveyAvailable(), menu_survey, surveyCard, true, ViewModel.TextSource.GetText("SurveyCardText"), Resource.Drawable.menu_survey);

            // Tutorial
            SetCardAndMenuVisibility(true, menu_help, null, true, GetString(Resource.String.help), Resource.Drawable.menu_help);

            // Infoprodotti
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsInfoProductsAvailable(), menu_infoProducts, null, true, GetString(Resource.String.InfoProducts), Resource.Drawable.Menu_activeOrder);

            // Meeting
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsMeetingAvailable(), menu_meeting, meetingCard, true, GetString(Resource.String.Meetings), Resource.Drawable.Menu_Meeting);

            // DigitalBadge
            SetCardAndMenuVisibility(ViewModel.SyncPropertiesJust.IsDigitalBadgeAvailable(), menu_digitalCard, null, true, GetString(Resource.String.BadgeDigitale), Resource.Drawable.menu_badgeDigitale);
        }

        // Back does not leave the screen directly: it asks for confirmation, and only the confirm
        // button closes every activity through the view model. Cancel has no callback. Nothing is
        // shown while the activity is already finishing.
        public override void OnBackPressed()
        {
            if (IsFinishing)
                return;

            RunOnUiThread(()=>
            {
                ShowDroidDefaultNotification(GetString(Resource.String.titolo_esci), GetString(Resource.String.messaggio_esci), GetString(Resource.String.mb_annulla), GetString(Resource.String.mb_conferma), () =>
                {

                    ViewModel.CloseAllActivities();
                }, null);
            });
        }

        // Both extras must be present. Title, message and skip are passed on to the view model's
        // default message with the remaining three arguments null, and a URL is opened with
        // TryOpenWebView.
        void handleNotificationActionIntent(Intent intent)
        {
            if (intent.HasExtra(JustFcmListenerService.JUST_NOTIFICATION_ACTION) &&
                intent.HasExtra(JustFcmListenerService.JUST_NOTIFICATION_ACTION_TYPE))
            {
                Log.Debug("JUST_NOTIFICATION", "MainJust handle intent notification action");
                NotificationUtils notificationUtils = new();
                notificationUtils.HandleNotificationAction(
                    intent.GetStringExtra(JustFcmListenerService.JUST_NOTIFICATION_ACTION_TYPE),
                    intent.GetStringExtra(JustFcmListenerService.JUST_NOTIFICATION_ACTION),
                    (title, message, skip) =>
                    {
                        ViewModel.OnDefaultMessage?.Invoke(title, message, skip, null, null, null);
                    },
                    (url) => 
                    {
                        TryOpenWebView(url);
                    });
            }
        }

        // Passes the unread count straight to the base class's bell and alert display.
        private void AnimateBell(int count)
        {
            showNotificationAlert(count);
        }

        // For the party total, a currency prefix is looked up by company code, with "JUST1" used
        // when CodAzienda is null. A code mapped to "€" with TotaleParties 150 gives "€ 150", and
        // a code missing from the dictionary makes the indexer throw.
        private void UpdateCardUI()
        {
            RunOnUiThread(() =>
            {
                partyCard.setNumberText($"{StaticConf.CompanyCurrencyDictionary[AppManager.Instance.SyncPropertiesJust.CodAzienda ?? "JUST1"]} {ViewModel.CurrentCardData.TotaleParties}");
                calendarioCard.setNumberText(ViewModel.CurrentCardData.AppuntamentiInProgramma.ToString() ?? "");
                clientiCard.setNumberText(ViewModel.CurrentCardData.TotaleClienti.ToString() ?? "");
                eventiCard.setNumberText(ViewModel.CurrentCardData.EventiInProgramma.ToString() ?? "");
                reclutamentiCard.setNumberText(ViewModel.CurrentCardData.ReclutamentiDaInviare.ToString() ?? "");
                // The sync icon follows the ShowSync flag each time card data arrives.
                syncIcon.Visibility = ViewModel.CurrentCardData.ShowSync ? ViewStates.Visible : ViewStates.Gone;

                individuazioniCard.setNumberText(ViewModel.CurrentCardData.IndividuazioniDaGestire.ToString() ?? "");
               
                SetOrdersCardDescription();

                // The buttons are only turned on here; hiding them happens in InitCards and
                // OnResume.
                if (ViewModel.CurrentCardData.ShowNewOrder)
                    orderCard.ShowHideActionButton(true);

                if (ViewModel.CurrentCardData.ShowOnlyProgram)
                    orderCard.ShowHideSecondActionButton(true);
            });
        }

        // A null IsOpenedWeek gives an empty description. For week 12 that is open, it gives the
        // RiepilogoOrdini text, then "12", then the OrderStatus_Open text, separated by spaces.
        private void SetOrdersCardDescription()
        {
            var weekDescription = string.Empty;
            if (ViewModel.IsOpenedWeek != null)
            {
                var weekStatus = ViewModel.IsOpenedWeek.Value ? GetString(Resource.String.OrderStatus_Open) : GetString(Resource.String.order_card_closed_order_desc);
                weekDescription = $"{GetString(Resource.String.RiepilogoOrdini)} {ViewModel.CurrentWeek} {weekStatus}";
            }
            orderCard.setDescriptionText(weekDescription);
        }
    } 
}
