/*
 * Shows the details of one event: its date, time, type, place and notes, participant counters, a
 * map link, a countdown and a floating action menu. The buttons in that menu depend on the user's
 * role and on the view model's edit, delete and scan flags. OnCreate binds the views and attaches
 * the timeout handlers once, and OnResume subscribes to the view model's count, loading and edit
 * events, fills the detail labels and calls UIUpdate. OnPause unsubscribes those events again, so
 * their updates reach only a visible screen. A one-second System.Timers.Timer asks the view model
 * to advance the countdown, and the view model's events feed text and counts back to the views.
 * The order in which DrawFabButton adds buttons is the index contract that SelectActionButton
 * decodes.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using AnalyticsTrack.SDK.Enums;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "EventDetailActivity")]
    public class EventDetailActivity : BasePageActivity<EventDetailViewModel>
    {
        /// <summary>
        /// Tapping this container asks the view model to refresh the counts, through
        /// HandlePartecipantsUpdateButtonPressed.
        /// </summary>
        View partecipantsCountContainer;
        /// <summary>
        /// The three counter cards start in the state InitCounterView sets, and
        /// HandleParecipantsCountChanged changes them. The M card stays hidden until a count
        /// arrives with an M value.
        /// </summary>
        View mLayout;
        View nLayout;
        View nAutoLayout;
        /// <summary>
        /// Shows when the counts were last read. CountLoadingStart switches it to an in-sync text,
        /// and SetCountDateLastUpdateLabel switches it back to a timestamp or a no-data text.
        /// </summary>
        TextView parteciantsDataUpdated;
        TextView nNumberDescTextView;
        TextView mNumberDescTextView;
        TextView nAutoNumberDescTextView;
        TextView nNumberTextView;
        TextView mNumberTextView;
        TextView nAutoNumberTextView;
        TextView giornoTx;
        TextView oraTx;
        TextView tipologiaTx;
        TextView luogoTx;
        TextView indirizzoTx;
        TextView lblNote;
        TextView noteTx;
        View lineNote;
        Button mapButton;
        TextView titleTimerTx;
        TextView textTimerDownTx;
        View bottomContainerView;
        /// <summary>
        /// Replaced on each UIUpdate pass that has the beep enabled, and set to null by StopTimer,
        /// so any code that touches it must allow null.
        /// </summary>
        Timer timer;
        /// <summary>
        /// Kept so DrawFabButton can pass the creation bundle to initFab when the menu is rebuilt
        /// later.
        /// </summary>
        Bundle _savedInstanceState;
        /// <summary>
        /// Set to true inside UIUpdate and back to false in OnPause.
        /// </summary>
        bool _isActivityVisible = false;
        /// <summary>
        /// Set by HandleTimerTimeoutAlert when the countdown expires, which can happen while the
        /// screen is paused. The next UIUpdate pass shows the alert and clears the flag.
        /// </summary>
        bool _needToShowTimeoutAlert = false;
        /// <summary>
        /// Records that a beep-enabled pass has run, so the first later pass without the beep runs
        /// UIUpdate once more.
        /// </summary>
        bool shouldReopenActivityTimeout = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _savedInstanceState = savedInstanceState;
            // The layout is inflated into the base page's frame, so every FindViewById below
            // depends on this line running first.
            LayoutInflater.Inflate(Resource.Layout.activity_event_detail, frameLayout);

            titleToolbar.Text = ViewModel.ViewTitle;

            //NUMBER OF PARTECIPANTS

            partecipantsCountContainer = FindViewById<LinearLayout>(Resource.Id.event_detail_partecipants_count_container);

            var recive_sync_done_img = FindViewById<TextView>(Resource.Id.last_invites_sended_sync_done_img);
            recive_sync_done_img.Visibility = ViewStates.Gone;
            parteciantsDataUpdated = FindViewById<TextView>(Resource.Id.partecipantsDataUpdatedLabel);
            // Starts as red text. The SetCountDateLastUpdateLabel call at the end of OnCreate
            // replaces it once the read time is known.
            parteciantsDataUpdated.Text = GetText(Resource.String.data_lettura_partecipanti);
            parteciantsDataUpdated.SetTextColor(Color.DarkRed);
            mLayout = FindViewById<RelativeLayout>(Resource.Id.m_card);
            nLayout = FindViewById<RelativeLayout>(Resource.Id.n_card);
            nAutoLayout = FindViewById<RelativeLayout>(Resource.Id.n_auto_card);
            nNumberDescTextView = FindViewById<TextView>(Resource.Id.n_number_desc_label);
            mNumberDescTextView = FindViewById<TextView>(Resource.Id.m_number_desc_label);
            nAutoNumberDescTextView = FindViewById<TextView>(Resource.Id.n_auto_number_desc_label);
            nNumberTextView = FindViewById<TextView>(Resource.Id.n_number_label);
            mNumberTextView = FindViewById<TextView>(Resource.Id.m_number_label);
            nAutoNumberTextView = FindViewById<TextView>(Resource.Id.n_auto_number_label);

            //DETAILS
            giornoTx = FindViewById<TextView>(Resource.Id.event_day_label);
            oraTx = FindViewById<TextView>(Resource.Id.event_hour_label);
            tipologiaTx = FindViewById<TextView>(Resource.Id.event_tipology_label);
            luogoTx = FindViewById<TextView>(Resource.Id.event_place_label);
            indirizzoTx = FindViewById<TextView>(Resource.Id.event_address_label);
            noteTx = FindViewById<TextView>(Resource.Id.event_note_label);
            lblNote = FindViewById<TextView>(Resource.Id.event_noteHead_label);
            lineNote = FindViewById<View>(Resource.Id.div_observation);

            //TIMER
            titleTimerTx = FindViewById<TextView>(Resource.Id.timer_down_title);
            textTimerDownTx = FindViewById<TextView>(Resource.Id.timer_down);

            //MAP BUTTON
            mapButton = FindViewById<Button>(Resource.Id.event_map_button);
            bottomContainerView = FindViewById<View>(Resource.Id.bottomLayoutTimeout);

            titleTimerTx.Text = string.Empty;
            textTimerDownTx.Text = string.Empty;

            mapButton.Click += HandleMapButtonClicked;
            partecipantsCountContainer.Click += HandlePartecipantsUpdateButtonPressed;

            _needToShowTimeoutAlert = false;
            // A timer with no handler, so StopTimer has something to stop before UIUpdate builds
            // the real one-second timer.
            timer = new Timer();

            // Both timeout handlers are attached here rather than in OnResume, so an expiry is
            // noticed even while paused. Each handler removes itself on its first call.
            ViewModel.OnTimerTimeout += HandleTimerTimeoutAlert;
            ViewModel.OnTimerTimeout += HandleTimerTimeout;

            // Counters start at zero, and the label shows the stored read time before any count
            // arrives.
            InitCounterView();
            SetCountDateLastUpdateLabel();
        }

        protected override void OnResume()
        {
            // Subscribed before base.OnResume, so events raised during the base call already reach
            // these handlers. OnPause removes each of them.
            ViewModel.OnLoadingAsyncStart += CountLoadingStart;
            ViewModel.OnLoadingAsyncEnd += SetCountDateLastUpdateLabel;
            ViewModel.OnPartecipantsCountChanged += HandleParecipantsCountChanged;
            ViewModel.OnEditChanged += HandleEditChanged;

            base.OnResume();

            titleToolbar.Text = ViewModel.ViewTitle;

            //DETAILS
            giornoTx.Text = ViewModel.EventItem != null && ViewModel.EventItem.COD_EVENTO.HasValue ? ViewModel.EventItem.DATA.ToString("dd MMMM yyyy") : ViewModel.Parameters.InvitiAdEventoItem.DATA.ToString("dd MMMM yyyy");
            // In "alle HH:mm" the leading letters are not format specifiers, so they are copied as
            // literal text before the 24-hour time.
            oraTx.Text = ViewModel.EventItem != null && ViewModel.EventItem.COD_EVENTO.HasValue ? ViewModel.EventItem.DATA.ToString("alle HH:mm") : ViewModel.Parameters.InvitiAdEventoItem.DATA.ToString("alle HH:mm");
            // A missing type, hotel or event gives an empty label instead of a null access.
            tipologiaTx.Text = ViewModel.EventTypeItem != null ? ViewModel.EventTypeItem.DESCRIZIONE : string.Empty;
            luogoTx.Text = ViewModel.HotelItem != null ? ViewModel.HotelItem.NOME : string.Empty;
            indirizzoTx.Text = ViewModel.HotelItem != null ? ViewModel.HotelItem.INDIRIZZO : string.Empty;
            noteTx.Text = ViewModel.EventItem != null ? ViewModel.EventItem.NOTE : string.Empty;
            //MAP BUTTON
            SetMapButtonVisibility();
            SetNoteVisibility();

            UIUpdate();
        }

        void SetMapButtonVisibility()
        {
            this.mapButton.Visibility = (ViewModel.IsMapsVisible == false) ? ViewStates.Gone : ViewStates.Visible;
        }
        
        void SetNoteVisibility()
        {
            // The note header, note text and divider share one visibility. Invisible keeps their
            // space in the layout, unlike the Gone used for the map button.
            this.lblNote.Visibility = this.noteTx.Visibility = this.lineNote.Visibility = (ViewModel.IsNoteVisible == false) ? ViewStates.Invisible : ViewStates.Visible;

        }
        
        public override void UIUpdate()
        {
            // The whole body is posted to the UI thread, so UIUpdate can be called from any
            // thread.
            RunOnUiThread(() =>
            {
                base.UIUpdate();

                //TIMER
                if (ViewModel.IsBeepButtonEnabled)
                {
                    // Subscribed on each beep-enabled pass; OnPause removes it.
                    ViewModel.OnTimerChanged += HandleTimerValueChanged;
                    titleTimerTx.Text = GetText(Resource.String.timer_title);

                    // The old timer is stopped and its handler detached before a new one is made,
                    // so only one timer drives UpdateTimer. Removing the handler before adding it
                    // keeps a single subscription on the new timer.
                    StopTimer();
                    // Elapsed fires every 1000 ms on a thread-pool thread, which is why
                    // HandleTimerValueChanged posts the text back to the UI thread.
                    timer = new Timer(1000); // Set up the timer for 1 seconds
                    timer.Elapsed -= HandleTimer;
                    timer.Elapsed += HandleTimer;
                    timer.Enabled = true; // Enable it
                    timer.Start();

                    bottomContainerView.Visibility = ViewStates.Gone;
                    shouldReopenActivityTimeout = true;
                }
                else
                {
                    // Clears the flag before posting a second UIUpdate, so the second pass sees
                    // the flag as false and does not post again.
                    if (shouldReopenActivityTimeout)
                    {
                        shouldReopenActivityTimeout = false;
                        UIUpdate();
                    }
                    bottomContainerView.Visibility = ViewStates.Gone;

                }

                // Only users outside the incaricata/capogruppo role who have an editable event get
                // the edit menu. The click handler is removed before it is added, so repeated
                // passes leave exactly one subscription.
                if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
                {
                    if (ViewModel.IsEventEditable == true)
                    {
                        clearMenu();
                        toolbar.InflateMenu(Resource.Menu.evento_dettaglio_menu);
                        toolbar.MenuItemClick -= HandleMenuEditButtonClicked;
                        toolbar.MenuItemClick += HandleMenuEditButtonClicked;
                    }
                }
                SetCountDateLastUpdateLabel();

                //FAB ACTION BUTTON( FLOATING MENU)
                fab.closeSpeedDialMenu();
                RemoveFabButton();
                DrawFabButton();

                _isActivityVisible = true;
                //Verifico se ero stata avvisata che il beep era scaduto
                if(_isActivityVisible && _needToShowTimeoutAlert)
                {
                    Task.Delay(500);
                    ShowTimeoutAlert();
                }

            });
        }

        protected override void OnPause()
        {
            base.OnPause();
            _isActivityVisible = false;

            // Only the text handler is removed here. The timer keeps running, and UpdateTimer is
            // still called while the screen is paused.
            ViewModel.OnTimerChanged -= HandleTimerValueChanged;

            ViewModel.OnPartecipantsCountChanged -= HandleParecipantsCountChanged;
            ViewModel.OnEditChanged -= HandleEditChanged;
            ViewModel.OnLoadingAsyncStart -= CountLoadingStart;
            ViewModel.OnLoadingAsyncEnd -= SetCountDateLastUpdateLabel;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            mapButton.Click -= HandleMapButtonClicked;
            partecipantsCountContainer.Click -= HandlePartecipantsUpdateButtonPressed;
            // The timeout handlers may already have removed themselves; removing a delegate that
            // is not subscribed does nothing.
            ViewModel.OnTimerTimeout -= HandleTimerTimeout;
            ViewModel.OnTimerTimeout -= HandleTimerTimeoutAlert;
            // Stops and drops the timer, so Elapsed no longer calls the view model after the
            // activity is destroyed.
            StopTimer();
        }

        public override void OnBackPressed()
        {
            // Both view model calls happen before the base back handling runs.
            ViewModel._skipOnBackPressed = true;
            ViewModel.StopUpdatePartecipants();
            base.OnBackPressed();
        }

        #region Timer
        void HandleTimer(object sender, ElapsedEventArgs e)
        {
            // Runs on the timer's thread-pool thread, not on the UI thread.
            ViewModel.UpdateTimer();
        }

        void HandleTimerValueChanged(string text)
        {
            RunOnUiThread(() =>
            {
                textTimerDownTx.Text = text;
            });
        }

        void HandleTimerTimeout()
        {
            // Runs only once: it unsubscribes itself, so later timeout events do not stop the
            // timer again.
            ViewModel.OnTimerTimeout -= HandleTimerTimeout;

            // The timer is stopped on the thread that raised the event. Only the view change is
            // posted to the UI thread.
            StopTimer();

            RunOnUiThread(() =>
            {
                bottomContainerView.Visibility = ViewStates.Gone;
            });
        }

        void HandleTimerTimeoutAlert()
        {
            ViewModel.OnTimerTimeout -= HandleTimerTimeoutAlert;
            // Only records the timeout. UIUpdate shows the alert on its next pass.
            _needToShowTimeoutAlert = true;
        }

        private void ShowTimeoutAlert()
        {
            var message = GetText(Resource.String.timeout_title);

            // Cleared before the alert is raised, so a later UIUpdate pass does not show it a
            // second time.
            _needToShowTimeoutAlert = false;

            // The same text goes in as the first and third arguments, together with the dialog
            // title and a five-second TimeSpan.
            ViewModel.OnAlertMessage?.Invoke(message, GetText(Resource.String.dialog_timeout_title), message, new TimeSpan(0, 0, 5), null, null);

        }

        void StopTimer()
        {
            // The null check is needed because StopTimer runs from UIUpdate, HandleTimerTimeout
            // and OnDestroy, possibly after the timer has already been cleared.
            if (timer != null)
            {
                timer.Elapsed -= HandleTimer;
                timer.Stop();
                timer = null;
            }
        }
        #endregion

        #region Menu
        void DrawFabButton()
        {
            // This order is the index contract read by SelectActionButton: legend, optional
            // delete, send invitation, participants, invited filter, then optional scan. The other
            // role gets three response buttons in a fixed order.
            if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
            {
                addActionButton(Resource.Drawable.ic_info_outline_white_24, GetText(Resource.String.legenda_title));

                if (ViewModel.IsDeleteEnabled == true)
                {
                    addActionButton(Resource.Drawable.ic_delete_white_24, GetText(Resource.String.message_conferma_eliminazione));
                }

                addActionButton(Resource.Drawable.ic_send_white_24, GetText(Resource.String.invia_invito_title));
                addActionButton(Resource.Drawable.ic_person_add_white_24, GetText(Resource.String.visualizza_lista_partecipanti));

                addActionButton(Resource.Drawable.ic_filter_list_white_24, GetText(Resource.String.filter_invited_list_label));

                if (ViewModel.IsBeepButtonEnabled)
                {
                    addActionButton(Resource.Drawable.ic_scan, GetText(Resource.String.event_scan));
                }
            }
            else
            {
                addActionButton(Resource.Drawable.ic_logout_powered_white_24, GetText(Resource.String.risp_kr_presente));
                addActionButton(Resource.Drawable.ic_comment_white_24, GetText(Resource.String.risp_kr_not_present_with_message));
                addActionButton(Resource.Drawable.ic_proximity_white_24, GetText(Resource.String.risp_kr_not_present_out_proximity));
            }

            RunOnUiThread(() =>
            {
                // Runs on the UI thread after the buttons are added. The invalidate, layout
                // request and bring-to-front, followed by hiding and re-showing the menu, redraw
                // it above sibling views.
                initFab(_savedInstanceState);
                fab.Invalidate();
                fab.RequestLayout();
                fab.BringToFront();
                fab.Visibility = ViewStates.Gone;
                fab.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// The position is the index of the button in the order DrawFabButton added it, so each
        /// switch must follow that order. The delete button is added only when IsDeleteEnabled is
        /// true, so every later index moves down by one without it. For example, "invia invito" is
        /// 2 with delete and 1 without. The beep flag adds the scan button last, so the two
        /// branches for each delete state match up to it.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            base.SelectActionButton(position);
            if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
            {
                if (ViewModel.IsBeepButtonEnabled == true && ViewModel.IsDeleteEnabled == true)
                {
                    switch (position)
                    {
                        case 0://legenda
                            ShowLegendDialog();
                            break;
                        case 1://elimina
                            DeleteEvent();
                            break;
                        case 2://invia invito
                            ViewModel.SendInvitation();
                            break;
                        case 3://partecipanti
                            ViewModel.GoToPartecipantsListPage();
                            break;
                        case 4://invitati
                            ViewModel.GoToChoiceInvitedPage();
                            break;
                        case 5://scansiona
                            HandleGoToScanner(this, EventArgs.Empty);
                            break;
                    }
                }
                else if (ViewModel.IsBeepButtonEnabled == true && ViewModel.IsDeleteEnabled == false)
                {
                    switch (position)
                    {
                        case 0://legenda
                            ShowLegendDialog();
                            break;
                        case 1://invia invito
                            ViewModel.SendInvitation();
                            break;

                        case 2://partecipanti
                            ViewModel.GoToPartecipantsListPage();
                            break;
                        case 3://invitati
                            ViewModel.GoToChoiceInvitedPage();
                            break;
                        
                        case 4://scansiona
                            HandleGoToScanner(this, EventArgs.Empty);
                            break;
                    }
                }
                else if (ViewModel.IsBeepButtonEnabled != true && ViewModel.IsDeleteEnabled == true)
                {
                    switch (position)
                    {
                        case 0://legenda
                            ShowLegendDialog();
                            break;
                        case 1://elimina
                            DeleteEvent();
                            break;
                        case 2://invia invito
                            ViewModel.SendInvitation();
                            break;
                        case 3://partecipanti
                            ViewModel.GoToPartecipantsListPage();
                            break;
                        case 4://invitati
                            ViewModel.GoToChoiceInvitedPage();
                            break;
                        
                    }
                }
                else if (ViewModel.IsBeepButtonEnabled != true && ViewModel.IsDeleteEnabled != true)
                {
                    switch (position)
                    {
                        case 0://legenda
                            ShowLegendDialog();
                            break;
                        case 1://invia invito
                            ViewModel.SendInvitation();
                            break;
                        case 2://partecipanti
                            ViewModel.GoToPartecipantsListPage();
                            break;
                        case 3://invitati
                            ViewModel.GoToChoiceInvitedPage();
                            break;
                        
                    }
                }
            }
            else
            {
                // For the incaricata or capogruppo role, position 0 answers no, 1 yes and 2 maybe
                // (SendInvitationResponse), in the order DrawFabButton added them.
                ViewModel.HandleResponseButtonClicked(position);

            }

        }

        void openMap()
        {
            // Starts as an empty hotel object, so the check below passes for incaricata/capogruppo
            // users, who never query the database.
            var goToPositionHotel = new Hotels();
            string stringLatitude = string.Empty;
            string stringLongitude = string.Empty;

            if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
            {
                // Looks up the hotel by the event's COD_AZI and COD_HOTEL. If the lookup returns
                // null, the check below skips opening the map for this role.
                goToPositionHotel = DBRepository.DBHotelsRepo.GetItem(ViewModel.EventItem.COD_AZI, ViewModel.EventItem.COD_HOTEL);
            }

            if (goToPositionHotel != null || ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == true)
            {
                if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
                {
                    // ToString uses the current culture, so a comma decimal separator is swapped
                    // for the dot the geo URI needs; for example, 45,4642 becomes 45.4642. A
                    // missing coordinate stays an empty string.
                    stringLatitude = goToPositionHotel.LATITUDINE.HasValue ? goToPositionHotel.LATITUDINE.ToString().Replace(",", ".") : "";
                    stringLongitude = goToPositionHotel.LONGITUDINE.HasValue ? goToPositionHotel.LONGITUDINE.ToString().Replace(",", ".") : "";
                }
                else
                {
                    stringLatitude = ViewModel.Parameters.InvitiAdEventoItem.LATITUDINE.ToString().Replace(",", ".");
                    stringLongitude = ViewModel.Parameters.InvitiAdEventoItem.LONGITUDINE.ToString().Replace(",", ".");
                }

                try
                {
                    // Builds a geo URI that both centres on and searches for the same point, such
                    // as geo:45.4642,9.19?q=45.4642,9.19. If no app handles the intent,
                    // StartActivity throws, and the catch shows an error notification and tracks
                    // the exception.
                    StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("geo:" + stringLatitude + "," + stringLongitude + "?q=" + stringLatitude + "," + stringLongitude)));
                }
                catch (Exception e)
                {
                    ShowDroidDefaultNotification(GetText(Resource.String.dialog_errore_title), GetText(Resource.String.mappe_non_supportate), GetText(Resource.String.dialog_ok), null, null, null);
                    Analytics.Track(e.Message, e.Source, e.StackTrace, AnalyticsLevels.Error);
                }
            }
        }
        
        void HandleMapButtonClicked(object o, EventArgs e)
        {
            this.openMap();
        }

        void ShowLegendDialog()
        {
            var alert = new AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            alert.SetTitle(GetText(Resource.String.legenda_dialog_title));

            // Inflated with no parent, as the dialog's own content view.
            var dialogContent = LayoutInflater.Inflate(Resource.Layout.dialog_legenda_evento, null);
            alert.SetView(dialogContent);

            TextView nAutoTitleTextView = dialogContent.FindViewById<TextView>(Resource.Id.n_auto_title_label);
            TextView nAutoDescTextView = dialogContent.FindViewById<TextView>(Resource.Id.n_auto_desc_label);

            TextView nTitleTextView = dialogContent.FindViewById<TextView>(Resource.Id.n_title_label);
            TextView nDescTextView = dialogContent.FindViewById<TextView>(Resource.Id.n_desc_label);

            TextView mTitleTextView = dialogContent.FindViewById<TextView>(Resource.Id.m_title_label);
            TextView mDescTextView = dialogContent.FindViewById<TextView>(Resource.Id.m_desc_label);

            TextView footerTextView = dialogContent.FindViewById<TextView>(Resource.Id.legenda_footer_label);

            nAutoTitleTextView.Text = GetText(Resource.String.presenti_da_app_title);
            nAutoTitleTextView.Typeface = Typeface.DefaultBold;
            nAutoDescTextView.Text = GetText(Resource.String.presenti_da_app_desc);

            nTitleTextView.Text = GetText(Resource.String.presenti_n_title);
            nTitleTextView.Typeface = Typeface.DefaultBold;
            nDescTextView.Text = GetText(Resource.String.presenti_n_desc);

            mTitleTextView.Text = GetText(Resource.String.presenti_m_title);
            mTitleTextView.Typeface = Typeface.DefaultBold;
            mDescTextView.Text = GetText(Resource.String.presenti_m_desc);

            footerTextView.Text = GetText(Resource.String.legenda_footer);

            //Ok button
            alert.SetPositiveButton(GetText(Resource.String.dialog_ok), delegate (object senderAlert, DialogClickEventArgs args)
            {
                return;
            });

            RunOnUiThread(() =>
            {
                alert.Show();
            });
        }

        /// <summary>
        /// The event is deleted only inside the confirm callback. The cancel button has no
        /// callback.
        /// </summary>
        void DeleteEvent()
        {
            //Alert
            ShowDroidDefaultNotification(
                title: GetText(Resource.String.dialog_attenzione_title)
                , message: GetText(Resource.String.message_delete_event)
                , cancelLabel: GetText(Resource.String.dialog_ok)
                , cancelCallback: null
                , confirmLabel: GetText(Resource.String.dialog_delete)
                , confirmCallback: () =>
            {
                //ELIMINO
                ViewModel.DeleteEvent();
                // Navigates back after the delete call returns.
                ViewModel.GoBack();
            });
        }
        #endregion

        #region Event Counters
        void InitCounterView()
        {
            // Users outside the role start with the N and auto cards shown. The
            // incaricata/capogruppo role sees only the N card.
            if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
            {
                mLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                nAutoLayout.Visibility = ViewStates.Gone;
                mLayout.Visibility = ViewStates.Gone;
            }

            // All numbers start at "0", and the M description stays empty until a count with an M
            // value arrives.
            nNumberTextView.Text = "0";
            nNumberDescTextView.Text = GetText(Resource.String.presenti_n_title);
            nAutoNumberTextView.Text = "0";
            nAutoNumberDescTextView.Text = GetText(Resource.String.presenti_da_app_title);
            mNumberTextView.Text = "0";
            mNumberDescTextView.Text = "";
        }

        void HandleParecipantsCountChanged(int n, int? nAutobeep, int? m)
        {
            // For users outside the role, the numbers are blanked and the M card hidden while
            // IsPartecipantsQuering is true. For example, n=12, nAutobeep=null and m=3 show "12"
            // and "0" with a visible M card reading "3"; with m null the M card is hidden.
            if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
            {
                if (ViewModel.IsPartecipantsQuering == false)
                {
                    //N
                    nNumberTextView.Text = n.ToString();
                    nNumberDescTextView.Text = GetText(Resource.String.presenti_n_title);


                    //N automatico
                    nAutoNumberTextView.Text = nAutobeep.HasValue ? nAutobeep.ToString() : "0";
                    nAutoNumberDescTextView.Text = GetText(Resource.String.presenti_da_app_title);

                    if (m.HasValue)
                    {
                        //N
                        nNumberDescTextView.Text = GetText(Resource.String.presenti_n_title);

                        //M
                        
                        mLayout.Visibility = ViewStates.Visible;
                        mNumberTextView.Text = m.ToString();
                        mNumberDescTextView.Text = GetText(Resource.String.presenti_m_title);
                    }
                    else
                    {
                        mLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    nNumberTextView.Text = "";
                    nAutoNumberTextView.Text = "";
                    mLayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                // For the incaricata/capogruppo role only N is shown, and the auto card is kept
                // hidden.
                nNumberTextView.Text = n.ToString();
                nNumberDescTextView.Text = GetText(Resource.String.presenti_n_title);
                nAutoLayout.Visibility = ViewStates.Gone;

            }
        }

        void HandleEditChanged()
        {
            // Drops the toolbar menu when the view model reports an edit change. The next UIUpdate
            // pass inflates it again if the event is still editable.
            clearMenu();
        }

        void HandleMenuEditButtonClicked(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            var id = e.Item.ItemId;
            switch (id)
            {
                case Resource.Id.action_blog_evento_edit:
                    ViewModel.GoToEventDetailEditPage();
                    break;
            }
        }
        #endregion

        #region Events
        //QRCODE
        void HandleGoToScanner(object sender, EventArgs e)
        {
            // Removing the handler before adding it keeps one handler across repeated scan taps.
            OnRequestPermissionResult -= RequestPermissionResult;
            OnRequestPermissionResult += RequestPermissionResult;


            // Request code 1000 is passed back to RequestPermissionResult, which does not check
            // it.
            RequestRuntimePermission(Android.Manifest.Permission.Camera, GetString(Resource.String.permissions_text), 1000);
        }

        /// <summary>
        /// Static, so the lock is shared by every instance of this activity.
        /// </summary>
        private readonly static object locker = new object();
        void RequestPermissionResult(bool success, string permission, int requestCode)
        {

            // A denied permission shows a long toast and skips navigation to the scanner.
            if (!success)
            {
                Android.Widget.Toast.MakeText(this, GetString(Resource.String.cameraPermissionDenied), Android.Widget.ToastLength.Long).Show();
                return;
            }

            lock (locker)
            {
                ViewModel.GoToScannerQRPage();
            }

        }

        //PARTECIPANTS BUTTON
        void HandlePartecipantsUpdateButtonPressed(object o, EventArgs e)
        {
            ViewModel.HandleUpdatePartecipantsButtonPressed(true);
        }

        void CountLoadingStart()
        {
            // The in-sync text is set only for users outside the incaricata/capogruppo role, whose
            // label SetCountDateLastUpdateLabel otherwise hides.
            RunOnUiThread(() =>
            {
                if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
                {
                    parteciantsDataUpdated.Text = GetText(Resource.String.in_sync);
                    parteciantsDataUpdated.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.just_blue_dark)));
                }

            });
        }

        void SetCountDateLastUpdateLabel()
        {
            RunOnUiThread(() =>
            {
                // Does nothing while either query flag is true, so the in-sync text from
                // CountLoadingStart stays until the loading-end event calls this method again.
                if (ViewModel.IsPartecipantsQuering == false && ViewModel.IsPartecipantsQueringSync == false)
                {
                    if (ViewModel.SyncPropertiesJust.IsIncaricataOCapogruppo() == false)
                    {
                        // A stored read time is shown as dd/MM/yyyy HH:mm between two resource
                        // strings, in grey. With no stored time the label shows red no-data text.
                        if (ViewModel.EventItem.PARTECIPANTS_DATE_UPDATE.HasValue)
                        {
                            parteciantsDataUpdated.Text = GetText(Resource.String.data_lettura_partecipanti_con_parametro) + ViewModel.EventItem.PARTECIPANTS_DATE_UPDATE.Value.ToString("dd/MM/yyyy HH:mm") + GetText(Resource.String.data_lettura_partecipanti_con_parametro_fine);
                            parteciantsDataUpdated.SetTextColor(Color.DarkGray);
                        }
                        else
                        {
                            parteciantsDataUpdated.Text = GetText(Resource.String.no_data_lettura_partecipanti);
                            parteciantsDataUpdated.SetTextColor(Color.DarkRed);
                        }
                    }
                    else
                    {
                        // Invisible keeps the label's space in the layout while hiding it for this
                        // role.
                        parteciantsDataUpdated.Visibility = ViewStates.Invisible;
                    }
                }
            });
        }

        #endregion
    }
}
