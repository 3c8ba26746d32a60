/*
 * Runs a portrait Android screen that lists a week's parties from PartiesViewModel, with week
 * navigation, summary figures and a multi-select mode for closing a week or an order. OnCreate
 * inflates the layout, looks up views, wires events, binds a PartyAdapter to ViewModel.PartiesList
 * and builds the floating action buttons; SetUIControl must run before SetEvents because the
 * handlers use the fields it fills. The week arrows start view-model calls on a background Task,
 * and the view model's finished and changed events restore the arrows and labels on the UI thread.
 * In selection mode, selected party IDs live in a HashSet that is copied as a list into the
 * adapter after each change. UIUpdate redraws the list and summary unless a sync has just been
 * requested, in which case it asks the view model to refresh instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.EldaTiaApp;
using EldaTia.App.Core.Config;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "Party", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PartiesActivity : BasePageActivity<Core.ViewModels.PartiesViewModel>
    {
        private ListView listView;
        private PartyAdapter adapterList;
        bool detailShowed = true;

        private TextView totalOrderTextView;
        private TextView currentWeekTextView;
        private TextView numeroPartyTextView;
        private TextView appuntamentiPresiTextView;
        private TextView presenzeTextView;

        private ImageView nextWeekButton;
        private ImageView previousWeekButton;

        private ImageView infoImage;
        private LinearLayout weekInfoContrainer;
        private RelativeLayout totalOrderContainer;

        /// <summary>
        /// Set by initFabActions; SelectActionButton reads it to map FAB positions to actions,
        /// since the close-week action shifts the other action from index 0 to 1.
        /// </summary>
        bool closeWeekActionShowed = true;
        /// <summary>
        /// Stays false until the first OnResume completes; later resumes use it to close the view
        /// model for a new order, and ShowSyncButton reloads the table only once it is true.
        /// </summary>
        bool _isInit;
        /// <summary>
        /// Set when the sync menu item is chosen, and consumed by the next UIUpdate, which then
        /// calls Refresh instead of redrawing.
        /// </summary>
        private bool appIsSyncyng = false;
        private ProgressBar progressBar;
        /// <summary>
        /// When true, OnResume shows the alert described by the four fields below, and ShowAlert
        /// resets it so the alert appears once.
        /// </summary>
        private bool _needToShowAlert = false;
        private string _title = string.Empty;
        private string _message = string.Empty;
        private string _buttonText = string.Empty;
        private LanguageKeys.MessageType _messageType;

        /// <summary>
        /// While true, list taps toggle a party's selection instead of opening its detail page.
        /// </summary>
        private bool selectionMode;
        private Button closeWeekButton;
        /// <summary>
        /// Holds party IDs, so a party can't be selected twice; SelectAllParties replaces the whole
        /// set, and the adapter only ever receives list copies of it.
        /// </summary>
        private HashSet<Guid> partiesSelected = new HashSet<Guid>();
        private Button cancelPartySelectionButton;
        private Button toggleAllPartiesButton;

        protected override void OnCreate(Bundle bundle)
        {

            SetTheme(Resource.Style.MainTheme);

            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.activity_parties_lst, frameLayout);
            SetToolbar();
            _isInit = false;

            // Converts 190 density-independent units to pixels, e.g. density 2.0 gives 380 px;
            // this is the distance the week info panel slides.
            weekInfoContainerHeight = 190f * Resources.DisplayMetrics.Density;

            SetUIControl();

            // The next-week arrow starts hidden; the finished handlers in SetEvents swap the two
            // arrows after each move.
            hideView(infoImage);
            hideView(nextWeekButton);

            SetEvents();

            adapterList = new PartyAdapter(this, ViewModel.PartiesList);
            listView.Adapter = adapterList;
            // Starts with the close-week action, so FAB position 0 means close week and position 1
            // means the PDF action.
            initFabActions(true);

            initFab(bundle);

            _needToShowAlert = false;

            // A new order goes straight into selection mode with every party selected and no
            // cancel button.
            if (ViewModel.Parameters.IsNewOrder)
            {
                StartOrder();
            }
        }

        private void SetEvents()
        {
            // Shows the progress bar and next arrow at once; OnPreviousWeekFinished hides them
            // again. The view-model call runs on a background Task, so the FAB rebuild is sent
            // back to the UI thread and drops the close-week action when leaving "CURRENT".
            previousWeekButton.Click += (sender, e) =>
            {
                showView(progressBar);
                showView(nextWeekButton);

                new Task(async () =>
                {
                    await ViewModel.HandlePrevSettimanaClicked();
                    if (ViewModel.CurrentSettimana != "CURRENT")
                        RunOnUiThread(() =>
                        {
                            initFabActions(false);
                        }

                        );
                }
                ).Start();
            };

            // Mirror of the previous-week handler; the close-week action comes back only when the
            // view model reports "CURRENT" again.
            nextWeekButton.Click += (sender, e) =>
            {
                showView(progressBar);
                showView(previousWeekButton);

                new Task(async () =>
                {
                    await ViewModel.HandleNextSettimanaClicked();
                    if (ViewModel.CurrentSettimana == "CURRENT")
                    {
                        RunOnUiThread(() =>
                        {
                            initFabActions(true);
                        });

                    }
                }

                ).Start();
            };

            ViewModel.OnWeekChanged += (obj) =>
            {
                RunOnUiThread(() =>
                {
                    // Shows the localized "current" word for "CURRENT", otherwise the raw week
                    // string from the view model.
                    currentWeekTextView.Text = (GetString(Resource.String.week) + " " + (ViewModel.CurrentSettimana.Equals("CURRENT") ? GetString(Resource.String.current) : ViewModel.CurrentSettimana));
                });

            };

            // In selection mode a tap toggles the row's ID, e.g. tapping a selected row removes
            // it; the adapter gets a fresh list copy and redraws, and the return skips detail
            // navigation.
            listView.ItemClick += (sender, e) =>
            {
                if (selectionMode)
                {
                    if (partiesSelected.Contains(ViewModel.PartiesList[e.Position].Id))
                        partiesSelected.Remove(ViewModel.PartiesList[e.Position].Id);
                    else
                        partiesSelected.Add(ViewModel.PartiesList[e.Position].Id);

                    adapterList.partiesSelected = partiesSelected.ToList();
                    adapterList.NotifyDataSetChanged();

                    return;
                }
                ViewModel.GoToDetailPartyPage(adapterList[e.Position]);
            };

            // Post defers until layout so the container's Height is measured; its negated height
            // is then passed to MoveFab.
            totalOrderContainer.Post(() =>
            {
                MoveFab(-totalOrderContainer.Height);
            });

            // After moving back a week the previous arrow is hidden and the next arrow shown; the
            // next-week handler does the reverse.
            ViewModel.OnPreviousWeekFinished += () =>
            {
                RunOnUiThread(() =>
                {
                    hideView(progressBar);
                    hideView(previousWeekButton);
                    showView(nextWeekButton);
                });
            };

            ViewModel.OnNextWeekFinished += () =>
            {
                RunOnUiThread(() =>
                {
                    hideView(progressBar);
                    hideView(nextWeekButton);
                    showView(previousWeekButton);
                });
            };
        }

        private void SetUIControl()
        {
            listView = FindViewById<ListView>(Resource.Id.listview_partiesList);
            currentWeekTextView = FindViewById<TextView>(Resource.Id.currentWeekText);
            totalOrderTextView = FindViewById<TextView>(Resource.Id.total_amount_text);
            numeroPartyTextView = FindViewById<TextView>(Resource.Id.numberPartyText);
            appuntamentiPresiTextView = FindViewById<TextView>(Resource.Id.appuntamentiPresiValue);
            presenzeTextView = FindViewById<TextView>(Resource.Id.presenzeValue);
            weekInfoContrainer = FindViewById<LinearLayout>(Resource.Id.week_info_container);
            totalOrderContainer = FindViewById<RelativeLayout>(Resource.Id.total_amount_container);
            infoImage = FindViewById<ImageView>(Resource.Id.week_info_image);
            previousWeekButton = FindViewById<ImageView>(Resource.Id.previous_week_button);
            nextWeekButton = FindViewById<ImageView>(Resource.Id.next_week_button);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);

            FindViewById<TextView>(Resource.Id.summaryText).Text = (GetString(Resource.String.summary_week_info));
            FindViewById<TextView>(Resource.Id.numberPartyLabel).Text = (GetString(Resource.String.plural_party));
            FindViewById<TextView>(Resource.Id.appuntamentiPresiText).Text = (GetText(Resource.String.plural_appointment));
            FindViewById<TextView>(Resource.Id.presenzeText).Text = (GetString(Resource.String.plural_presence));
        }

        private void SetToolbar()
        {
            titleToolbar.Text = GetString(Resource.String.menu_parties);
            titleToolbar.TextSize = 18;
        }

        /// <summary>
        /// Hiding the cancel button leaves the close-order button as the only way out of selection
        /// mode.
        /// </summary>
        private void StartOrder()
        {
            StartEditMode();
            hideView(cancelPartySelectionButton);
            closeWeekButton.Text = GetString(Resource.String.close_order_button_text);
        }

        /// <summary>
        /// TranslationYBy moves relative to the current position, so calls must alternate show and
        /// hide: show slides up by weekInfoContainerHeight, hide slides down by the same amount.
        /// Without animate, the default duration is used instead of 500 ms.
        /// </summary>
        private void showDetailWeekPanel(bool show, bool animate = true)
        {
            var animateObj = weekInfoContrainer.Animate().TranslationYBy(show ? -weekInfoContainerHeight : weekInfoContainerHeight);

            if (animate)
                animateObj.SetDuration(500);

            animateObj.Start();
            infoImage.Enabled = !show;

            if (show)
            {
                HideFab();
            }
            else
                ShowFab();
        }

        public float weekInfoContainerHeight;

        /// <summary>
        /// Clears and rebuilds the FAB action list; the order of addActionButton calls fixes the
        /// positions that SelectActionButton switches on.
        /// </summary>
        private void initFabActions(bool showCloseWeek)
        {
            closeWeekActionShowed = showCloseWeek;
            RemoveFabButton();
            if (showCloseWeek)
                addActionButton(Resource.Drawable.ic_menu_week, GetString(Resource.String.wait_close_week_info));

            addActionButton(Resource.Drawable.ic_pdf, GetString(Resource.String.partita_da_sigillare));
            RunOnUiThread(() =>
            {
                initFab(null);
                fab.Invalidate();
                fab.RequestLayout();
                fab.BringToFront();
                // Toggling visibility after invalidating and requesting layout makes the rebuilt
                // FAB be laid out and drawn again.
                fab.Visibility = ViewStates.Gone;
                fab.Visibility = ViewStates.Visible;
            });
        }

        protected override void OnResume()
        {
            // A new-order screen resumed after its first start, or a view model flagged BackHome,
            // is closed rather than shown again.
            if ((ViewModel.Parameters.IsNewOrder && _isInit) ||
                ViewModel.BackHome)
            {
                ViewModel.CloseViewModel();
            }
            // This handler is added on every resume and removed again in OnPause.
            ViewModel.OnAppNeedToSync += ShowSyncButton;

            base.OnResume();
            _isInit = true;
            if (_needToShowAlert)
                ShowAlert();
        }

        protected override void OnPause()
        {
            ViewModel.OnAppNeedToSync -= ShowSyncButton;
            base.OnPause();
        }

        /// <summary>
        /// All work runs on the UI thread because the view model may call this from another thread.
        /// </summary>
        public override void UIUpdate()
        {
            RunOnUiThread(() =>
            {
                showView(listView);
                base.UIUpdate();

                // The flag is cleared before Refresh, and the return skips the redraw for this
                // update.
                if (appIsSyncyng)
                {
                    appIsSyncyng = false;
                    ViewModel.Refresh();
                    return;
                }

                hideView(progressBar);

                adapterList.items = ViewModel.PartiesList;
                adapterList.NotifyDataSetChanged();

                // For a new order, selection mode is entered again on each update, which reselects
                // every party now in the list.
                if (ViewModel.Parameters.IsNewOrder)
                {
                    StartOrder();
                }
                totalOrderTextView.Text = $"{GetString(Resource.String.total_order)} {ViewModel.Summary.TotaleOrdine}";

                numeroPartyTextView.Text = $"{ViewModel.Summary.NumeroParty}";
                appuntamentiPresiTextView.Text = $"{ViewModel.Summary.AppuntamentiPresi}";
                presenzeTextView.Text = $"{ViewModel.Summary.Presenze}";


            });
        }

        /// <summary>
        /// Called only from the first StartEditMode; afterwards closeWeekButton is non-null, so the
        /// handlers are attached once.
        /// </summary>
        private void InitSelectionViews()
        {
            closeWeekButton = FindViewById<Button>(Resource.Id.sealOrderButton);
            cancelPartySelectionButton = FindViewById<Button>(Resource.Id.cancelPartySelectionButton);
            toggleAllPartiesButton = FindViewById<Button>(Resource.Id.toggle_all_parties_button);

            closeWeekButton.Click += OnPressedCloseWeek;

            cancelPartySelectionButton.Click += (_, _) =>
            {
                StopEditMode();
            };

            toggleAllPartiesButton.Click += (_, _) =>
            {
                var selectAllText = GetString(Resource.String.select_all);
                // Compares the button text with the localized "select all" ignoring case to decide
                // the direction, then flips the text.
                if (toggleAllPartiesButton.Text.ToLower() == selectAllText.ToLower())
                {
                    SelectAllParties();
                    toggleAllPartiesButton.Text = GetString(Resource.String.deselect_all);
                }
                else
                {
                    DeselectAllParties();
                    toggleAllPartiesButton.Text = GetString(Resource.String.select_all);
                }
            };
        }

        /// <summary>
        /// The selected IDs are copied with ToList before StopEditMode clears the set, so the view
        /// model keeps them. If Parameters is null, `null == false` is false and the flow goes to
        /// the close-week page.
        /// </summary>
        private void OnPressedCloseWeek(object sender, EventArgs e)
        {
            ViewModel.SetOrderSaved(false);

            if (ViewModel.Parameters?.IsNewOrder == false && partiesSelected.Count == 0)
            {
                ViewModel.GoToOrderProgram(true);
            }
            else
            {
                ViewModel.GoToChiudiSettimanaPage(partiesSelected.ToList());
            }

            StopEditMode();
        }

        /// <summary>
        /// Pushes the current set to the adapter, then SelectAllParties replaces it, so selection
        /// mode always opens with every party selected.
        /// </summary>
        private void StartEditMode()
        {
            if (closeWeekButton == null)
            {
                InitSelectionViews();
            }
            selectionMode = true;
            HideFab();

            FindViewById(Resource.Id.closeWeekLayout).Visibility = ViewStates.Visible;

            closeWeekButton.Visibility = ViewStates.Visible;
            adapterList.partiesSelected = partiesSelected.ToList();
            adapterList.NotifyDataSetChanged();

            SelectAllParties();
        }

        private void StopEditMode()
        {
            ShowFab();

            FindViewById(Resource.Id.closeWeekLayout).Visibility = ViewStates.Gone;

            closeWeekButton.Visibility = ViewStates.Gone;

            DeselectAllParties();

            selectionMode = false;

            // Passes null rather than an empty list once selection mode ends.
            adapterList.partiesSelected = null;
            adapterList.NotifyDataSetChanged();
        }

        private void SelectAllParties()
        {
            // Built from the list as it is now; parties loaded later are not added.
            partiesSelected = ViewModel.PartiesList.Select(arg => arg.Id).ToHashSet();
            adapterList.partiesSelected = partiesSelected.ToList();
            adapterList.NotifyDataSetChanged();
        }

        private void DeselectAllParties()
        {
            partiesSelected.Clear();
            adapterList.partiesSelected = partiesSelected.ToList();
            adapterList.NotifyDataSetChanged();
        }

        /// <summary>
        /// With the close-week action shown, 0 starts selection and 1 opens the party-owner
        /// chooser; without it, only position 0 exists and opens that chooser.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            if (closeWeekActionShowed)
            {
                switch (position)
                {
                    case 0:
                        // Selection mode opens only when CheckOrderExist returns false.
                        if (!ViewModel.CheckOrderExist())
                            StartEditMode();
                        break;
                    case 1:
                        ViewModel.GoToChoosePadronaPage(false);
                        break;
                }
            }
            else
                if (position == 0)
                ViewModel.GoToChoosePadronaPage(false);
        }

        private void ShowSyncButton(bool enabled)
        {
            RunOnUiThread(() =>
            {
                // Shows the existing sync item, or inflates the toolbar menu if the item isn't
                // there yet.
                if (enabled)
                {
                    if (isExistItemMenu(Resource.Id.syncronize))
                        showItemMenu(Resource.Id.syncronize);
                    else
                        createMenu(Resource.Menu.toolbar_v2);
                }
                else
                {
                    // Once syncing is no longer needed, the item is hidden and the table reloaded,
                    // but only after the first resume.
                    hideItemMenu(Resource.Id.syncronize);
                    if (_isInit)
                        ReloadTable();
                }
            });
        }

        protected override void SelectItemMenu(AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.syncronize:
                    // The flag is set before the sync call so the UIUpdate that follows refreshes
                    // instead of redrawing stale data.
                    appIsSyncyng = true;
                    ViewModel.SyncV2Data(false, true);
                    break;
            }
        }

        private void ShowAlert()
        {
            RunOnUiThread(() =>
            {
                // Cleared first so a later OnResume does not show the same alert again.
                _needToShowAlert = false;

                // Message types other than App go through ShowAlertMessageNotification; App
                // messages use the default notification with the stored button text.
                if (_messageType != LanguageKeys.MessageType.App)
                {
                    ShowAlertMessageNotification(_title, _message, _messageType);
                    return;
                }

                ShowDroidDefaultNotification(_title, _message, _buttonText);
            });
        }
    }
}
