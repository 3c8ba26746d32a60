/*
 * Runs a client picker screen that lets the user search, sort, or advance-search clients and
 * choose one, backed by ChooseClienteViewModel. OnCreate wires the views and, depending on the
 * view model's Parameters, shows either a floating action button or a bottom panel of buttons that
 * slides away while scrolling. Typing calls the view model's SearchContacts; results come back
 * through view model events (plain, advanced and speed-party searches) and are pushed into one
 * shared ChooseClienteAdapter. Picking from the phone's contacts goes through a runtime
 * permission, the system picker, and OnActivityResult, which builds a Cliente for the view model
 * to check and create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Views;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Android.Database;
using Android.Net;
using Android.Provider;
using Android.Views;
using Android.Graphics.Drawables;
using AndroidX.Core.Graphics;
using Android.Graphics;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Portrait-only activity; ViewModel, toolbar, titleToolbar, frameLayout, fab and the show/hide
    /// helpers come from BasePageActivity.
    /// </summary>
    [Activity(Label = "ChooseClienteActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChooseClienteActivity : BasePageActivity<ChooseClienteViewModel>
    {
        /// <summary>
        /// Request code for the system contact picker, matched again in OnActivityResult to accept
        /// only that result.
        /// </summary>
        public int Request_ContactPicker = 111;

        TextView textTitle;
        JustEditText editSearch;
        TextView textSearchDescription;
        TextView textSearchFbHint;
        ImageView imgSearchClear;
        ChooseClienteAdapter adapterClientiList;
        ListView listResults;
        BluButton buttonNewCliente;
        BluButton buttonFacebookSearch;
        BluButton buttonContactsSearch;
        ProgressBar progressBar;
        /// <summary>
        /// Kept so drawFabButton can pass the saved state to initFab after OnCreate has returned.
        /// </summary>
        Bundle _savedInstanceState;

        LinearLayout buttonsContainer;
        RelativeLayout searchBarContainer; //searchBarContainer contain the searchBar and it is skipped every time that a list item is displayed (setting the visibility to gone)

        /// <summary>
        /// Tracks where the button panel was last sent, so the scroll handler starts a slide only
        /// when the direction changes.
        /// </summary>
        bool buttonContainerShowed = true;
        /// <summary>
        /// Height of the button panel in pixels, read after layout and used as the slide distance.
        /// </summary>
        int buttonContainerHeight;
        /// <summary>
        /// Static, so one flag is shared by every instance of this activity; false while a slide is
        /// running, set back to true by the end action below.
        /// </summary>
        static bool buttonContainerAnimationEnded = true;
        /// <summary>
        /// Created once and reused as the end action of every panel slide.
        /// </summary>
        Java.Lang.Runnable buttonContainerAnimationEndAction = new Java.Lang.Runnable(() => { buttonContainerAnimationEnded = true; });

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme has to be applied before base.OnCreate and before the layout is inflated,
            // otherwise the views take the previous theme.
            SetTheme(Resource.Style.AppTheme_NoActionBar);
            base.OnCreate(savedInstanceState);

            _savedInstanceState = savedInstanceState;

            LayoutInflater.Inflate(Resource.Layout.ChooseClienteLayout, frameLayout);
            titleToolbar.Text = ViewModel.Parameters.ToolbarTitle;
            textTitle = FindViewById<TextView>(Resource.Id.textTitle);

            editSearch = FindViewById<JustEditText>(Resource.Id.editSearch);
            textSearchDescription = FindViewById<TextView>(Resource.Id.textSearchDescription);
            textSearchFbHint = FindViewById<TextView>(Resource.Id.textSearchFbHint);
            imgSearchClear = FindViewById<ImageView>(Resource.Id.imgSearchClear);

            listResults = FindViewById<ListView>(Resource.Id.listResults);
            buttonNewCliente = FindViewById<BluButton>(Resource.Id.buttonNewCliente);
            buttonFacebookSearch = FindViewById<BluButton>(Resource.Id.buttonFacebookSearch);
            buttonContactsSearch = FindViewById<BluButton>(Resource.Id.buttonContactsSearch);

            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
            buttonsContainer = FindViewById<LinearLayout>(Resource.Id.buttonsContainer);

            searchBarContainer = FindViewById<RelativeLayout>(Resource.Id.searchBarContainer);

            textTitle.Text = base.ViewModel.Parameters.Title;

            buttonNewCliente.Text = GetString(Resource.String.choose_cliente_new_button);
            buttonContactsSearch.Text = GetString(Resource.String.choose_cliente_search_contacts_button);
            textSearchDescription.Text = base.ViewModel.Parameters.SearchHint;

            SetButtonWithoutClient();

            // With the FAB the four plain buttons and the title are hidden and replaced by FAB
            // actions; otherwise the bottom panel is used and driven by scrolling and search
            // focus.
            if (ViewModel.Parameters.DrawFabButton)
            {
                drawFabButton();
                buttonContactsSearch.Visibility = ViewStates.Gone;
                buttonNewCliente.Visibility = ViewStates.Gone;
                buttonFacebookSearch.Visibility = ViewStates.Gone;
                textTitle.Visibility = ViewStates.Gone;
            }
            else
            {
                activateUIEditMode();

                // Captured by the scroll lambda and kept across calls, so each event is compared
                // with the first visible row of the previous event.
                int LastFirstVisibleItem = 0;

                // Moving down the list (first visible row grows, e.g. 3 to 5) slides the panel
                // out; moving up (5 to 4) slides it back; an equal index changes nothing.
                listResults.Scroll += (sender, e) =>
                {
                    if (LastFirstVisibleItem < e.FirstVisibleItem)
                    {
                        if (buttonContainerShowed == true)
                        {
                            showButtonsPanel(false, animate: true);
                        }
                    }

                    if (LastFirstVisibleItem > e.FirstVisibleItem)
                    {
                        if (buttonContainerShowed == false)
                        {
                            showButtonsPanel(true, animate: true);
                        }
                    }
                    LastFirstVisibleItem = e.FirstVisibleItem;
                };

                // Height is 0 until the first layout pass, so it is read in a posted callback that
                // runs after layout.
                this.buttonsContainer.Post(() => { buttonContainerHeight = buttonsContainer.Height; });

                editSearch.OnBackKeyboardPressed += () =>
                {
                    editSearch.ClearFocus();
                    this.hideSoftKeyboard();
                    this.buttonsContainer.Visibility = ViewStates.Visible;
                };

                // Focusing the search box hides the panel outright; only the keyboard back handler
                // above makes it visible again.
                editSearch.FocusChange += (sender, e) =>
                {
                    if (e.HasFocus)
                    {
                        this.buttonsContainer.Visibility = ViewStates.Gone;
                    }
                };
            }

            // The adapter receives "usa" only for the PublishMessage click event and an empty
            // string for every other case.
            string advancedHighlight = "";

            if(ViewModel.Parameters.ClickEvent == ChooseClienteViewModel.ClickEventEnum.PublishMessage)
            {
                advancedHighlight = "usa";
            }

            adapterClientiList = new ChooseClienteAdapter(this, ViewModel.ClientiList, ViewModel.ModelsUtilities, advancedHighlight);

            listResults.Adapter = adapterClientiList;
            listResults.FastScrollEnabled = true;
            listResults.ItemClick += (sender, e) =>
            {
                // Only the row position goes to the view model, so the view model's list must be
                // in the same order as the adapter rows.
                ViewModel.HandleListResultClick(e.Position);
            };

            // With PreloadList the list shows from the start instead of the search description.
            if (this.ViewModel.Parameters.PreloadList)
            {
                hideView(textSearchDescription);
                showView(listResults);
                showView(imgSearchClear);
            }

            buttonNewCliente.Focusable = false;
            // Finish closes this picker right after asking for the new-client page, so back does
            // not return here.
            buttonNewCliente.Click += (a, c) =>
            {
                this.ViewModel.GoToCreateNewClientPage(null);
                Finish();
            };
            buttonContactsSearch.Focusable = false;
            buttonContactsSearch.Click += (a, c) =>
            {
                this.ViewModel.GoToSearchPhoneContactsPage();
            };
            // Each text change starts a search and shows the spinner; reloadContactsAdapterList
            // hides it when OnSearchContactsEnded fires. An empty box hides the list unless
            // PreloadList keeps it up, and always hides the clear icon.
            editSearch.TextChanged += (sender, e) =>
            {
                if (e.Text.Count() > 0)
                {
                    hideView(textSearchDescription);
                    showView(listResults);
                    showView(imgSearchClear);
                }
                else
                {

                    if (!this.ViewModel.Parameters.PreloadList)
                    {
                        hideView(listResults);
                        showView(textSearchDescription);
                    }
                    
                    hideView(imgSearchClear);
                }

                this.ViewModel.SearchContacts(e.Text.ToString());
                showView(progressBar);
            };
            imgSearchClear.Click += imgSearchClear_Click;

            // The add-client menu item stays visible only in FAB mode, and there it starts the
            // advanced search rather than creating a client.
            if (ViewModel.Parameters.ShowToolbarMenu)
            {
                toolbar.InflateMenu(Resource.Menu.ChooseClienteListMenu);

                if(ViewModel.Parameters.DrawFabButton == false)
                {
                    toolbar.Menu.FindItem(Resource.Id.menu_add_client).SetVisible(false);
                }

                toolbar.MenuItemClick += (sender, e) =>
                {
                    switch (e.Item.ItemId)
                    {
                        case Resource.Id.menu_order_name:
                            this.ViewModel.HandleOrderChanged(ChooseClienteViewModel.ListOrder.Alfa);
                            break;
                        case Resource.Id.menu_order_date:
                            this.ViewModel.HandleOrderChanged(ChooseClienteViewModel.ListOrder.MostRecent);
                            break;
                        case Resource.Id.menu_add_client:
                            this.ViewModel.GoSearchClientiAdvanced();
                            // Clearing the box also fires TextChanged, which runs an empty search
                            // and shows the spinner.
                            editSearch.Text = "";
                            break;
                        // Leaving advanced search reverses loadAdvancedSearchResults: sort items
                        // and the search bar come back, an empty search reloads the plain list,
                        // and the overflow icon loses its dot.
                        case Resource.Id.menu_exit_advanced_search:
                            this.ViewModel.AdvancedSearchActive = false;
                            toolbar.Menu.FindItem(Resource.Id.menu_exit_advanced_search).SetVisible(false);
                            toolbar.Menu.FindItem(Resource.Id.menu_order_name).SetVisible(true);
                            toolbar.Menu.FindItem(Resource.Id.menu_order_date).SetVisible(true);
                            showView(searchBarContainer);
                            ViewModel.SearchContacts("");
                            showView(progressBar);
                            setDotOffMenuIcon();
                            break;
                        case Resource.Id.menu_map:
                            ViewModel.GoToClientiMapPage();
                            break;
                    }
                };
            }
            // Applied even without the toolbar menu, so the overflow icon always starts in the
            // plain variant tinted for the current mode.
            setDotOffMenuIcon();


            // Subscribed here and removed in OnDestroy, so results keep arriving while the
            // activity is paused.
            ViewModel.OnSearchContactsEnded += reloadContactsAdapterList;
            ViewModel.OnAdvancedSearchFinished += loadAdvancedSearchResults;
            ViewModel.OnSpeedPartyClientsResult += loadSpeedPartyClientsResult;
        }

        void showSpeedPartyNoResultAlert()
        {
            ViewModel.ShowSpeedPartyNoResultAlert();
        }

        /// <summary>
        /// Speed-party results reuse the advanced-search rows; the search bar is hidden and sorting
        /// is taken off the menu because the list comes from outside the text search.
        /// </summary>
        void loadSpeedPartyClientsResult(List<AdvancedSearchClienteModel> speedPartyClientsResult)
        {
            RunOnUiThread(() =>
            {
                this.searchBarContainer.Visibility = ViewStates.Gone;

                //fix, se non avevo aperto la lista con il fab button, clientiList era nullo
                ViewModel.ChangeClientList(speedPartyClientsResult.Select(x => ViewModel.GetClienteFromAdvancedSearchCliente(x)).ToList());

                // The view model list is filled first, in the same order as these rows, so a row
                // click by position resolves to the converted Cliente.
                adapterClientiList.reloadWithAdvancedSearch(speedPartyClientsResult);

                if (listResults.Visibility == ViewStates.Gone)
                {
                    showView(listResults);
                }

                //lo faccio per sicurezza, il container search bar è "visible", dopo la seconda volta mostra il pulsante
                toolbar.Menu.FindItem(Resource.Id.menu_order_name).SetVisible(false);
                toolbar.Menu.FindItem(Resource.Id.menu_order_date).SetVisible(false);
                hideView(textSearchDescription);
            });
        }

        /// <summary>
        /// The facebook button is reused as a skip action: when ShowNoClient is set it calls
        /// HandleListResultClick with null instead of a row position; the facebook hint is always
        /// hidden.
        /// </summary>
        private void SetButtonWithoutClient()
        {
            hideView(textSearchFbHint);

            if (ViewModel.Parameters.ShowNoClient)
            {
                showView(buttonFacebookSearch);

                buttonFacebookSearch.Text = "Continua senza cliente";
                buttonFacebookSearch.Focusable = false;
                buttonFacebookSearch.Click += (a, c) =>
                {
                    ViewModel.HandleListResultClick(null);
                };
            }
            else
            {
                hideView(buttonFacebookSearch);
            }
        }

        /// <summary>
        /// The contact-picker request is subscribed only between OnResume and OnPause, so it opens
        /// only while this screen is in the foreground.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.OpenSystemContactPicker -= openSystemContact;
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.OpenSystemContactPicker += openSystemContact;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.OnSearchContactsEnded -= reloadContactsAdapterList;
            ViewModel.OnAdvancedSearchFinished -= loadAdvancedSearchResults;
            ViewModel.OnSpeedPartyClientsResult -= loadSpeedPartyClientsResult;
        }

        /// <summary>
        /// Handles only an accepted result from the contact picker; other request codes and
        /// cancelled picks fall through without effect.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == Request_ContactPicker && resultCode == Result.Ok)
            {

                Android.Net.Uri uri = data.Data;

                ICursor cursor = ContentResolver.Query(uri, null, null, null, null);
                if (cursor.MoveToFirst())
                {
                    string phoneNumber = "";
                    // Read the phone number
                    string id = cursor.GetString(cursor.GetColumnIndexOrThrow(ContactsContract.Contacts.InterfaceConsts.Id));
                    // HasPhoneNumber comes back as text, and only "1" triggers the phone lookup;
                    // otherwise the new client gets an empty mobile number.
                    string hasPhone = cursor.GetString(cursor.GetColumnIndexOrThrow(ContactsContract.Contacts.InterfaceConsts.HasPhoneNumber));
                    if (hasPhone.Equals("1"))
                    {
                        // Phone numbers sit in a separate table keyed by contact_id; only the
                        // first row found is used.
                        ICursor phones = ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri,
                                             null, "contact_id = ?", new[] { id }, null);
                        if (phones.MoveToFirst())
                        {
                            phoneNumber = phones.GetString(phones.GetColumnIndex(ContactsContract.CommonDataKinds.Phone.InterfaceConsts.Number));
                            // Dashes and spaces are stripped, e.g. "333-12 34" becomes "3331234".
                            phoneNumber = phoneNumber.Replace("-", "").Replace(" ", "");
                        }
                    }

                    string contactName = cursor.GetString(cursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.DisplayName));

                    var c = new Cliente();
                    c.Cellulare = phoneNumber;

                    // Only the first two words of the display name are used: "first second third"
                    // gives Nome "first" and Cognome "second"; a single-word name leaves both
                    // unset.
                    var split = contactName.Split(' ');
                    if (split.Length > 1)
                    {
                        c.Nome = split[0];
                        c.Cognome = split[1];
                    }

                    // Duplicate checking and creation are left to the view model.
                    ViewModel.CheckClienteAlreadyExistsAndCreateCliente(c);
                }
            }
        }

        public override void UIUpdate()
        {
            base.UIUpdate();

            // For a preloaded list that is not a speed party, each UI update makes the list
            // visible again.
            if (!ViewModel.Parameters.IsSpeedParty && ViewModel.Parameters.PreloadList)
            {
                showView(listResults);
            }
        }

        void openSystemContact()
        {
            // Removing before adding keeps exactly one subscription, however many times the picker
            // is requested.
            this.OnRequestPermissionResult -= requestPermissionResult;
            this.OnRequestPermissionResult += requestPermissionResult;
            // The picker opens only from requestPermissionResult once the read-contacts permission
            // is granted; 2000 is the code passed with that request.
            this.RequestRuntimePermission(Android.Manifest.Permission.ReadContacts, GetString(Resource.String.permission_read_contacts_motivation), 2000);
        }

        void requestPermissionResult(bool success, string permission, int requestCode)
        {
            // On denial the user gets a toast and no picker is opened.
            if (success == false)
            {
                Toast.MakeText(this, GetString(Resource.String.permission_read_contacts_denied), ToastLength.Long).Show();
                return;
            }

            Android.Content.Intent contactPickerIntent = new Android.Content.Intent(Android.Content.Intent.ActionPick, Android.Provider.ContactsContract.Contacts.ContentUri);
            this.StartActivityForResult(contactPickerIntent, Request_ContactPicker);
        }

        /// <summary>
        /// Slides the panel by its measured height: with a height of 150, hiding moves it down by
        /// 150 and showing moves it up by 150. The offset is relative, so the direction flag and
        /// the in-progress guard keep the moves paired and the panel from drifting.
        /// </summary>
        void showButtonsPanel(bool show, bool animate = true)
        {
            //Se l'animazione non è finita, non eseguire un'altra volta l'animazione
            if (buttonContainerAnimationEnded == false)
            {
                // A request made during a running slide is dropped and the direction flag is left
                // unchanged, so a later scroll event can retry.
                return;
            }

            this.buttonContainerShowed = show;

            buttonContainerAnimationEnded = false;
            var animate2 = buttonsContainer.Animate().TranslationYBy((show == true ? -buttonContainerHeight : buttonContainerHeight))
                .WithEndAction(buttonContainerAnimationEndAction);
            // The 300 ms duration is set only when animate is true; otherwise the animator's
            // default duration applies.
            if (animate == true)
            {
                animate2.SetDuration(300);
            }
            animate2.Start();

        }

        /// <summary>
        /// Called only from OnCreate in FAB mode, so both actions are added; their order must match
        /// the positions used in SelectActionButton.
        /// </summary>
        void drawFabButton()
        {
            addActionButton(Resource.Drawable.usercircle, GetString(Resource.String.Crea_cliente));

            if (ViewModel.Parameters.DrawFabButton)
            {
                addActionButton(Resource.Drawable.usercircle, GetString(Resource.String.choose_cliente_search_contacts_button));
            }

            RunOnUiThread(() => { //il listview renderer deve essere già stato drawato, altrimenti il fab button viene disegnato sopra ai cliente
                initFab(_savedInstanceState);
                fab.Invalidate();
                fab.RequestLayout();
                fab.BringToFront();
                fab.Visibility = ViewStates.Gone;
                fab.Visibility = ViewStates.Visible;
            });
        }


        /// <summary>
        /// Position 0 creates a new client and position 1 searches phone contacts, in the order
        /// drawFabButton added them; any other position does nothing.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            switch (position)
            {
                case 0:
                    ViewModel.GoToCreateNewClientPage(null);
                    break;
                case 1:
                    ViewModel.GoToSearchPhoneContactsPage();
                    break;
            }
        }

        /// <summary>
        /// Advanced results hide the search bar, replace sorting with an exit item, and switch the
        /// overflow icon to the dot variant, which setDotOffMenuIcon undoes.
        /// </summary>
        void loadAdvancedSearchResults(List<AdvancedSearchClienteModel> list)
        {
            RunOnUiThread(() =>
            {
                this.searchBarContainer.Visibility = ViewStates.Gone;

                adapterClientiList.reloadWithAdvancedSearch(list);

                toolbar.Menu.FindItem(Resource.Id.menu_exit_advanced_search).SetVisible(true);
                toolbar.Menu.FindItem(Resource.Id.menu_order_name).SetVisible(false);
                toolbar.Menu.FindItem(Resource.Id.menu_order_date).SetVisible(false);

				var drawable = GetDrawable(Resource.Drawable.ic_more_vertical_black_24dp_dot);
				toolbar.OverflowIcon = drawable;
			});
        }

        /// <summary>
        /// Results from a plain search turn advanced mode off on the adapter, bring back the search
        /// bar, and replace the adapter items before refreshing.
        /// </summary>
        void reloadContactsAdapterList(List<Cliente> list)
        {

            RunOnUiThread(() =>
            {
                // RunOnUiThread is used so these view changes run on the UI thread whatever thread
                // raises the event.
                this.searchBarContainer.Visibility = ViewStates.Visible;

                adapterClientiList.advancedEnabled = false;

                if (listResults.Visibility == ViewStates.Gone)
                {
                    showView(listResults);
                }

                adapterClientiList.items = list;
                adapterClientiList.NotifyDataSetChanged();

                setClientiListHeight();

                hideView(progressBar);
            });
        }

        void imgSearchClear_Click(object sender, EventArgs e)
        {
            this.editSearch.Text = "";
        }

        /// <summary>
        /// Restores the plain overflow icon; on API 23 and above it is tinted black in FAB mode and
        /// white otherwise, and below 23 it is left untinted.
        /// </summary>
        void setDotOffMenuIcon()
        {
            var drawable = GetDrawable(Resource.Drawable.ic_more_vertical_black_24dp);
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                if (ViewModel.Parameters.DrawFabButton)
                {
                    drawable.SetColorFilter(BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat((int)Color.Black, BlendModeCompat.SrcIn));
                }
                else
                {
                    drawable.SetColorFilter(BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat((int)Color.White, BlendModeCompat.SrcIn));
                }
            }
            toolbar.OverflowIcon = drawable;
        }

        void setClientiListHeight()
        {
        }
    }
}
