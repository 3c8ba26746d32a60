/*
 * Drives the screen that lists assigned people ("incaricate") for the current week and lets the
 * user give each one a route ("tratta"), either one at a time or several at once in multi-select
 * mode. The view model owns the data and the selection flags; this activity reacts to its events
 * by redrawing the list, the toolbar icons and the copy/confirm buttons. Tapping a row, or the
 * toolbar select icon in multi-select mode, opens an overlay of route buttons. The "ZZ/ALTRO"
 * route instead opens a note panel whose text is saved with the route. Back handling closes these
 * layers one at a time before leaving the screen.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Enums;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Views.Popup;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using MvvmCross.DroidX.RecyclerView;
using Newtonsoft.Json;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace EldaTia.App.Droid.Activities 
{
    [Activity(Label = "TratteListActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TratteListActivity : BasePageActivity<TratteListViewModel>
    {
        ListView listTratte;
        TextView lblWeek;
        TextView txtCurrentWeek;
        Button confirmTratte;
        TratteAdapter adapterTratte;
        TextView lblNodata;
        LinearLayout blackBackground;
        LinearLayout selectTratte;
        TextView selectDesc;
        ListView listSelectTratte;
        TratteButtonsAdapter tratteButtonsAdapter;
        LinearLayout trattaAltroNoteView;
        TextView lblTrattaAltroDesc;
        TextView lblInfoAggiuntive;
        EditText trattaAltroNote;
        Button saveTrattaAltro;
        /// <summary>
        /// Holds the save-button lambda currently attached, so the next opening of the note panel
        /// can detach it before attaching one bound to the new route.
        /// </summary>
        EventHandler saveTrattaAltroClick;
        /// <summary>
        /// Starts true so the first UpdateUI builds the adapter; it is set back to true after each
        /// mode change because TratteAdapter takes the multi-select flag only in its constructor.
        /// </summary>
        bool refreshListAdapter = true;
        Button copyTratte;

        /// <summary>
        /// The two toolbar actions are never shown together: one enters or leaves multi-select
        /// mode, the other opens the route picker for the selected rows.
        /// </summary>
        IMenuItem itemMultiselect, itemSelectTratta;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is applied before base.OnCreate so that views created during base setup
            // already use it.
            SetTheme(Resource.Style.AppTheme);
            base.OnCreate(bundle);

            // Inflates the page content into frameLayout, which comes from the base activity,
            // rather than replacing the whole content view.
            LayoutInflater.Inflate(Resource.Layout.activity_tratte_incaricate, frameLayout);

            // SetToolbar runs first so the menu items exist before anything toggles their
            // visibility, and InitializeUI must run before SetHandlers, which subscribes to the
            // list and buttons it finds.
            SetToolbar();
            InitializeUI();
            SetHandlers();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the view-model events and view clicks so the view model no longer calls
            // back into this destroyed activity.
            RemoveHandlers();
        }

        void RemoveHandlers()
        {
            ViewModel.OnShowHideConfirmTratteButton -= ShowHideConfirmTratteButton;
            ViewModel.OnRefreshListTratte -= UpdateUI;
            listTratte.ItemClick -= ListTratte_ItemClick;
            confirmTratte.Click -= ConfirmTratte_Click;
            copyTratte.Click -= CopyTratte_Click;
        }
        
        void SetHandlers()
        {
            ViewModel.OnShowHideConfirmTratteButton += ShowHideConfirmTratteButton;
            ViewModel.OnRefreshListTratte += UpdateUI;
            listTratte.ItemClick += ListTratte_ItemClick;
            confirmTratte.Click += ConfirmTratte_Click;
            copyTratte.Click += CopyTratte_Click;
            ViewModel.OnRaiseEventAfterChangeMode += OnSelectModeChanged;
        }

        void OnSelectModeChanged()
        {
            refreshListAdapter = true;
        }

        /// <summary>
        /// Called by the route-button adapter; the picker overlay is hidden first, then the route
        /// is applied directly, or for "ZZ/ALTRO" the note panel is opened so the route is applied
        /// only on save.
        /// </summary>
        void TrattaSelected(Tratte tratta)
        {
            HideSelectTratteView();

            if (tratta.Code != "ZZ/ALTRO")
                ViewModel.SetTratta(tratta);
            else
                ShowTrattaNoteView(tratta);
        }

        void CopyTratte_Click(object sender, System.EventArgs e)
        {
            ViewModel.GoToCopyTratte();
        }

        void ConfirmTratte_Click(object sender, System.EventArgs e)
        {
            ViewModel.ConfermaTratte();
        }

        void ListTratte_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // se sono in modalità multi select non si va sulla schermata di dettaglio
            if (ViewModel.MultiSelectMode)
            {
                // In multi-select mode a tap only flips the row's Selected flag, then UpdateUI
                // redraws the list so the change shows.
                if (ViewModel.TratteIncaricata.Contains(ViewModel.TratteIncaricata[e.Position]))
                {
                    ViewModel.TratteIncaricata[e.Position].Selected = !ViewModel.TratteIncaricata[e.Position].Selected; //toggle selected
                }

                UpdateUI();
            }
            else
            {
                if (ViewModel.TratteIncaricata.Contains(ViewModel.TratteIncaricata[e.Position]))
                {
                    TrattaIncaricata t = ViewModel.TratteIncaricata[e.Position];
                    // Rows whose Status string matches REJECTED or EXIT_REJECTED ignore taps; any
                    // other row is marked selected and the route picker opens for it alone.
                    if (t.Status != Core.Enums.OrderState.REJECTED.ToString() && t.Status != Core.Enums.OrderState.EXIT_REJECTED.ToString())
                    {
                        t.Selected = true;
                        showSelectTratteView();
                    }
                }
            }
        }

        void UpdateUI()
        {
            RunOnUiThread(() =>
            {
                // A null or empty list shows the no-data label and leaves the current adapter
                // untouched.
                if (ViewModel.TratteIncaricata?.Count > 0)
                {
                    lblNodata.Visibility = ViewStates.Gone;
                    
                    // The adapter is rebuilt only when the mode has changed; otherwise the
                    // existing adapter is asked to redraw the shared TratteIncaricata list.
                    if (refreshListAdapter)
                    {
                        SetAdapter();
                    }
                    
                    ((listTratte.Adapter as TratteAdapter))?.NotifyDataSetChanged();

                }
                else
                    lblNodata.Visibility = ViewStates.Visible;
            });

            // Each of these helpers posts its own work to the UI thread, so it is safe to call
            // them from the event thread.
            SetBackgruoundButtonCopyTratte();
            SetCurrentWeekLabel();
            RefreshNavigationIcon();
            ShowHideToolbarRightIcons(ViewModel.MultiSelectMode);
            ShowHideCopyButton();
        }

        void ShowHideCopyButton()
        {
            RunOnUiThread(() =>
            {
                if (ViewModel?.TratteIncaricata?.Count > 0 && !ViewModel.MultiSelectMode)
                    showView(copyTratte);
                else
                    hideView(copyTratte);
            });
        }

        void ShowHideConfirmTratteButton(bool visible)
        {
            RunOnUiThread(() =>
            {
                if (visible && !ViewModel.MultiSelectMode)
                    showView(confirmTratte);
                else
                    hideView(confirmTratte);
            });
        }

        void SetAdapter()
        {
            // The adapter is handed the view model's list itself, so edits made through the view
            // model, such as toggling Selected, appear after NotifyDataSetChanged.
            adapterTratte = new TratteAdapter(this, ViewModel.TratteIncaricata, ViewModel.MultiSelectMode);
            listTratte.Adapter = adapterTratte;
            refreshListAdapter = false;
        }
        
        void InitializeUI()
        {
            listTratte = FindViewById<ListView>(Resource.Id.listTratte);
            lblWeek = FindViewById<TextView>(Resource.Id.lblWeek);
            txtCurrentWeek = FindViewById<TextView>(Resource.Id.currentweek);
            confirmTratte = FindViewById<Button>(Resource.Id.confirmTratte);
            copyTratte = FindViewById<Button>(Resource.Id.copyTratte);
            lblNodata = FindViewById<TextView>(Resource.Id.lblNodata);

            lblWeek.Text = GetString(Resource.String.tratte_list_lavorazione_settimana);

            SetCurrentWeekLabel();

            confirmTratte.Text = GetString(Resource.String.tratte_list_conferma_accordo);
            copyTratte.Text = GetString(Resource.String.copy_tratte_title);

            SetBackgruoundButtonCopyTratte();
            // The confirm button starts hidden and appears only when the view model raises
            // OnShowHideConfirmTratteButton with true outside multi-select mode.
            confirmTratte.Visibility = ViewStates.Gone;

            blackBackground = FindViewById<LinearLayout>(Resource.Id.blackBackground);
            selectTratte = FindViewById<LinearLayout>(Resource.Id.selectTratte);
            selectDesc = FindViewById<TextView>(Resource.Id.selectDesc);
            listSelectTratte = FindViewById<ListView>(Resource.Id.listSelectTratte);
            trattaAltroNoteView = FindViewById<LinearLayout>(Resource.Id.trattaAltroNoteView);
            lblTrattaAltroDesc = FindViewById<TextView>(Resource.Id.lblTrattaAltroDesc);
            lblInfoAggiuntive = FindViewById<TextView>(Resource.Id.lblInfoAggiuntive);
            trattaAltroNote = FindViewById<EditText>(Resource.Id.trattaAltroNote);
            saveTrattaAltro = FindViewById<Button>(Resource.Id.saveTrattaAltro);

        }

        void SetBackgruoundButtonCopyTratte()
        {


            // Called again from UpdateUI so the look follows CopyButtonEnabled: gradient
            // background with white text when enabled, grey background with grey text when not.
            RunOnUiThread(() =>
            {
                copyTratte.Background = GetCopyTratteBackGround();
                copyTratte.SetTextColor(GetCopyTratteTextColor());
            });
        }
        Android.Content.Res.ColorStateList GetCopyTratteTextColor()
        {

            return ViewModel.CopyButtonEnabled ? GetColorStateList(Resource.Color.white) : GetColorStateList(Resource.Color.grey);
            
        }


        Android.Graphics.Drawables.Drawable GetCopyTratteBackGround()
        {
            
            return ViewModel.CopyButtonEnabled ? GetDrawable(Resource.Drawable.button_rounded_gradient) : GetDrawable(Resource.Drawable.grey_button_background);
        }
        void SetCurrentWeekLabel()
        {
            RunOnUiThread(() =>
            {
                // Shows nothing when CurrentWeek is null.
                txtCurrentWeek.Text = ViewModel.CurrentWeek?.Current;
            });
        }

        void SetToolbar()
        {
            titleToolbar.Text = GetString(Resource.String.tratte_list_gestione_tratte);
            titleToolbar.SetTextSize(Android.Util.ComplexUnitType.Sp, 17);
            // Both action items come from this menu and start hidden; UpdateUI reveals them once
            // the list has rows.
            toolbar.InflateMenu(Resource.Menu.multi_select_empty_menu);
            itemMultiselect = toolbar.Menu.FindItem(Resource.Id.action_multiselect);
            itemSelectTratta = toolbar.Menu.FindItem(Resource.Id.action_multiselect_select_tratta);
            ShowHideToolbarRightIcons(false);
            toolbar.MenuItemClick += Toolbar_MenuItemClick;
        }

        /// <summary>
        /// Both items are hidden when the list is empty or the selection overlay is open. Otherwise
        /// enabled picks one: with 5 rows and enabled true, only the select-route item shows, and
        /// with enabled false only the multi-select item shows.
        /// </summary>
        void ShowHideToolbarRightIcons(bool enabled = false)
        {
            RunOnUiThread(() =>
            {
                if ((ViewModel.TratteIncaricata?.Count ?? 0) == 0 || ViewModel.IsOnSelectionTratte)
                {
                    itemMultiselect.SetVisible(false);
                    itemSelectTratta.SetVisible(false);

                    return;
                }

                itemMultiselect.SetVisible(!enabled);
                itemSelectTratta.SetVisible(enabled);
            });
        }

        void RefreshNavigationIcon()
        {
            RunOnUiThread(() =>
            {
                // The clear icon marks multi-select mode and the back arrow marks every other
                // case; while an overlay is open the arrow shows even in multi-select mode,
                // because back then closes only the overlay.
                if (ViewModel.MultiSelectMode && !ViewModel.IsOnSelectionTratte)
                    toolbar.SetNavigationIcon(Resource.Drawable.ic_clear);
                else
                    toolbar.SetNavigationIcon(Resource.Drawable.ic_left_arrow_white_24dp);
            });
        }

        void Toolbar_MenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.action_multiselect:
                    //toggle multiselect mode
                    ViewModel.SetMultiselectMode(!ViewModel.MultiSelectMode);

                    // After the mode flips, the confirm button is shown again only if something
                    // changed and the new mode is not multi-select.
                    ShowHideConfirmTratteButton(ViewModel.IsSomethingChanged);
                    break;

                case Resource.Id.action_multiselect_select_tratta:
                    if (ViewModel.IsSomeIncaricateSelected()) //Attivo solo se ce n'e' almeno 1 selezionata
                        showSelectTratteView();

                    break;
            }

            // Runs for any menu item, so the icons always match the mode after a click.
            ShowHideToolbarRightIcons(ViewModel.MultiSelectMode);
        }

        public override void OnBackPressed()
        {
            ManageBackNavigation();
        }

        /// <summary>
        /// Shared by the hardware back key and the toolbar arrow. Back first closes the route
        /// picker or note panel, then leaves multi-select mode clearing its selection, then closes
        /// through the view model when there are unsaved changes, and only otherwise leaves the
        /// activity.
        /// </summary>
        void ManageBackNavigation()
        {
            if (ViewModel.IsOnSelectionTratte)
            {
                HideSelectTratteView();
                HideKeyboard();

                // In single mode the row was marked selected when tapped, so closing the picker
                // without a choice clears that mark; in multi-select mode the selection is kept.
                if (!ViewModel.MultiSelectMode)
                {
                    ViewModel.DeselectSelectedIncaricate();
                }
            }
            else
            {
                if (ViewModel.MultiSelectMode)
                {
                    ViewModel.SetMultiselectMode(false);
                    ViewModel.DeselectSelectedIncaricate();
                    ShowHideConfirmTratteButton(ViewModel.IsSomethingChanged);
                }
                else
                {
                    if (ViewModel.IsSomethingChanged)
                    {
                        ViewModel.CloseTratte();
                    }
                    else
                    {
                        base.OnBackPressed();
                    }   
                }
            }
        }

        /// <summary>
        /// Builds a non-cancelable yes/no dialog whose yes button performs the default back
        /// navigation and whose no button only closes the dialog.
        /// </summary>
        void ShowConfirmAlert()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this,Resource.Style.AlertDialogCustom);
            builder.SetTitle(GetString(Resource.String.tratte_list_conferma_uscita_titolo));
            builder.SetMessage(GetString(Resource.String.tratte_list_conferma_uscita_msg));
            builder.SetCancelable(false);
            builder.SetNegativeButton(GetString(Resource.String.generic_no), (senderobjsend, eventArgs) =>
            {

            });
            builder.SetPositiveButton(GetString(Resource.String.generic_yes), (senderobjsend, eventArgs) =>
            {
                base.OnBackPressed();
            });

            builder.Show();
        }

        protected override void ToolbarNavClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ManageBackNavigation();
        }

        void showSelectTratteView()
        {
            // Setting IsOnSelectionTratte first matters: ShowHideToolbarRightIcons and
            // RefreshNavigationIcon read it to hide the action items and show the back arrow.
            ViewModel.IsOnSelectionTratte = true;
            ShowHideToolbarRightIcons(false);
            RefreshNavigationIcon();

            // A new adapter is built on each opening from ViewModel.Tratte, and
            // HideSelectTratteView detaches TrattaSelected from it again when the overlay closes.
            tratteButtonsAdapter = new TratteButtonsAdapter(this, ViewModel.Tratte);
            listSelectTratte.Adapter = tratteButtonsAdapter;
            listSelectTratte.Divider = null;
            // The list behind the dim background is disabled so rows cannot be tapped while the
            // overlay is open.
            listTratte.Enabled = false;
            tratteButtonsAdapter.OnTrattaButtonClick += TrattaSelected;

            // The description contains bold tags, so it is parsed as HTML rather than shown as
            // plain text.
            selectDesc.TextFormatted = Html.FromHtml(GetDescription());

            trattaAltroNoteView.Visibility = ViewStates.Gone;
            blackBackground.Visibility = ViewStates.Visible;
            selectTratte.Visibility = ViewStates.Visible;

        }

        void HideSelectTratteView()
        {
            tratteButtonsAdapter.OnTrattaButtonClick -= TrattaSelected;

            ViewModel.IsOnSelectionTratte = false;
            listTratte.Enabled = true;
            ShowHideToolbarRightIcons(ViewModel.MultiSelectMode);
            RefreshNavigationIcon();

            trattaAltroNoteView.Visibility = ViewStates.Gone;
            blackBackground.Visibility = ViewStates.Gone;
            selectTratte.Visibility = ViewStates.Gone;
        }

        string GetDescription()
        {
            // A count of 0 or 1 shows the selected person's name; a count of 3, for example, puts
            // "<b>3 " plus the generic_incaricate string plus "</b>" into the plural format
            // string.
            if (ViewModel.SelectedIncNumber <= 1)
            {
                return GetSingleDescription(ViewModel.GetNameIncaricataSelected());
            }
            else
            {
                return GetMultipleDescription(ViewModel.SelectedIncNumber);
            }
        }

        string GetSingleDescription(string consulente)
        {
            return string.Format(GetString(Resource.String.tratte_list_select_desc), "<b>" + consulente + "</b>");
        }

        string GetMultipleDescription(int consulentiSelezionate)
        {
            return string.Format(GetString(Resource.String.tratte_list_select_desc_mul), "<b>" + consulentiSelezionate.ToString() + " " + GetString(Resource.String.generic_incaricate) + "</b>");
        }

        void ShowTrattaNoteView(Tratte tratta)
        {
            // The flag is set as with the route picker, so back navigation and toolbar icons treat
            // the note panel as an open overlay.
            ViewModel.IsOnSelectionTratte = true;
            listTratte.Enabled = false;
            ShowHideToolbarRightIcons(false);
            RefreshNavigationIcon();
            lblTrattaAltroDesc.Text = GetString(Resource.String.tratte_list_altro_tratta_selezionata) + " " + tratta.Desc;
            // The note is cleared on each opening, and the -= before += keeps a single TextChanged
            // subscription however often the panel opens.
            trattaAltroNote.Text = "";
            trattaAltroNote.TextChanged -= TrattaAltroNote_TextChanged;
            trattaAltroNote.TextChanged += TrattaAltroNote_TextChanged;
            trattaAltroNote.FocusableInTouchMode = true;
            trattaAltroNote.RequestFocus();
            
            // The previous save handler, which captured an earlier route, is detached before a new
            // one is bound to this route and the typed note.
            saveTrattaAltro.Click -= saveTrattaAltroClick;
            saveTrattaAltroClick = (object sender, System.EventArgs e) =>
            {
                // The panel is hidden before the route is saved; the note text is read when the
                // button is clicked, not when the panel opens.
                HideTrattaNoteView();
                ViewModel.SetTratta(tratta, trattaAltroNote.Text);
            };
            saveTrattaAltro.Click += saveTrattaAltroClick;

            blackBackground.Visibility = ViewStates.Visible;
            trattaAltroNoteView.Visibility = ViewStates.Visible;
            ShowKeyboard();
        }

        void ShowKeyboard()
        {
            InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
            // The implicit flag asks for the soft keyboard without forcing it, so the note field,
            // which just requested focus, can be typed into at once.
            imm.ShowSoftInput(trattaAltroNote, ShowFlags.Implicit);
        }

        void HideTrattaNoteView()
        {
            HideKeyboard();
            listTratte.Enabled = true;
            ViewModel.IsOnSelectionTratte = false;
            ShowHideToolbarRightIcons(ViewModel.MultiSelectMode);
            RefreshNavigationIcon();
            
            blackBackground.Visibility = ViewStates.Gone;
            trattaAltroNoteView.Visibility = ViewStates.Gone;
        }

        void HideKeyboard()
        {
            InputMethodManager imm = (Android.Views.InputMethods.InputMethodManager)GetSystemService(Context.InputMethodService);
            // Uses the note field's window token to close the keyboard; ManageBackNavigation also
            // calls this when the route picker was open without the note panel.
            imm.HideSoftInputFromWindow(trattaAltroNote.ApplicationWindowToken, HideSoftInputFlags.None);
        }

        void TrattaAltroNote_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Save is enabled only with more than three characters: "abc" leaves it disabled,
            // "abcd" enables it.
            if (trattaAltroNote.Text.Length > 3)
                saveTrattaAltro.Enabled = true;
            else
                saveTrattaAltro.Enabled = false;
        }
    }
}
