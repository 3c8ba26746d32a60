/*
 * Base for inner pages reached from a drawer activity. It turns the toolbar into a back bar whose
 * arrow runs the view model's close command, hides the drawer header frame and offers helpers to
 * build, clear and toggle toolbar menu items. It also drives a speed-dial floating action button:
 * subclasses queue entries with addActionButton before calling initFab. initFab hands that list to
 * the nested SpeedDialAdapter and routes item taps to the overridable SelectActionButton. Some
 * speed-dial state is mirrored into the adapter by property setters and written to the
 * instance-state bundle, so initFab can read it back when the activity is recreated.
 */
using AnalyticsTrack.SDK.Enums;
using Android.App;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Android.Graphics;
using System;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using Android.OS;
using EldaTia.App.Droid.Src.Adapter;
using System.Collections.Generic;
using Android.Util;
using System.Linq;
using Android.Content;
using Android.Widget;
using EldaTia.App.Droid.Src.Views;

namespace EldaTia.App.Droid.Activities
{
    public class BasePageActivity<T> : BaseDrawerActivity<T> where T : JustViewModelBase
    {
        #region init floatingActionButton
        bool _fabHidden;
        /// <summary>
        /// The setter copies the value into adapterFab when one exists. Before initFab creates the
        /// adapter, only the backing field changes.
        /// </summary>
        bool fabHidden
        {
            get
            {
                return _fabHidden;
            }
            set
            {
                _fabHidden = value;
                if (adapterFab != null)
                    adapterFab.fabHidden = value;
            }
        }

        bool inClickMode;

        int _iconSelected;
        /// <summary>
        /// Mirrored into adapterFab like fabHidden. The adapter's rotateFab reads it.
        /// </summary>
        int iconSelected
        {
            get
            {
                return _iconSelected;
            }
            set
            {
                _iconSelected = value;
                if (adapterFab != null)
                    adapterFab.iconSelected = value;
            }
        } //initialised to 0 so only icons used appear highlighted
        int colourSelected;
        bool speedDialColoursEnabled;

        bool _speedDialOptionalCloseEnabled;
        /// <summary>
        /// Mirrored into adapterFab like fabHidden.
        /// </summary>
        bool speedDialOptionalCloseEnabled
        {
            get
            {
                return _speedDialOptionalCloseEnabled;
            }
            set
            {
                _speedDialOptionalCloseEnabled = value;
                if (adapterFab != null)
                    adapterFab.speedDialOptionalCloseEnabled = value;
            }
        }

        public SpeedDialAdapter adapterFab;
        /// <summary>
        /// Pairs of drawable id and label. initFab gives this same list object to the adapter, so
        /// later changes made through addActionButton or RemoveFabButton are seen there without
        /// rebuilding the adapter.
        /// </summary>
        List<Tuple<int, string>> _listActionFabButton = null;
        #endregion

        //toolbar
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            ViewModel.OnCloseActivityInvoke += CloseActivity;
            ViewModel.OnLogoutInvoke += GoToLoginPage;

            toolbar.SetNavigationIcon(Resource.Drawable.back);
            toolbar.NavigationClick += ToolbarNavClick;
        }

        protected virtual void ToolbarNavClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // The back arrow closes the page through the view model's CloseCommand. Subclasses can
            // replace this by overriding.
            ViewModel.CloseCommand.Execute();
        }

        protected virtual void clearMenu()
        {

            // Posted to the UI thread so it can be called from background callbacks.
            RunOnUiThread(() =>
            {
                toolbar.Menu.Clear();
            }
            );
        }

        protected virtual void createMenu(int resIdMenu)
        {
            // Clearing first keeps a newly inflated menu from being appended to the items already
            // present.
            toolbar.Menu.Clear();
            toolbar.InflateMenu(resIdMenu);

            toolbar.MenuItemClick += (object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e) =>
            {
                // Forwards to SelectItemMenu, which does nothing unless a subclass overrides it.
                SelectItemMenu(e);
            };
        }

        /// <summary>
        /// Se si fa reimplemntare il performedCLick
        /// </summary>
        /// <param name="e"></param>
        protected virtual void SelectItemMenu(AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        { }

        protected void hideItemMenu(int resIdItemMenu)
        {
            IMenuItem item = toolbar.Menu.FindItem(resIdItemMenu);
            // Ids missing from the current menu are ignored, because FindItem then returns null.
            item?.SetVisible(false);
        }

        protected void showItemMenu(int resIdItemMenu)
        {
            IMenuItem item = toolbar.Menu.FindItem(resIdItemMenu);
            item?.SetVisible(true);
        }

        protected bool isExistItemMenu(int resIdItemMenu)
        {
            IMenuItem item = toolbar.Menu.FindItem(resIdItemMenu);
            // True only if the id is present in the toolbar menu as currently inflated.
            return (item != null);
        }

        protected override void initHeaderView()
        {
            base.initHeaderView();

            // Inner pages use the toolbar set up in OnCreate, so the drawer header frame is
            // hidden.
            frameTestataTopLayout.Visibility = ViewStates.Invisible;
        }

        protected override void OnResume()
        {
            // Subscribed before base.OnResume and removed after base.OnPause, so ReloadTable only
            // runs while the page is in the foreground.
            ViewModel.OnSyncEnd += ReloadTable;

            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();

            ViewModel.OnSyncEnd -= ReloadTable;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            //*NOTE*
            //lo cambio perchè ranodmicamente succedeva che lanciando una notifica veniva notificata all'activity ormai distrutta e faceva crash 
            //e lo cambio perchè da problemi con mvx.bind in java.lang.IllegalArgumentException: The provided instance is out of date. It's likely that the parent Activity was destroyed.
            ViewModel.OnCloseActivityInvoke -= CloseActivity;
            ViewModel.OnLogoutInvoke -= GoToLoginPage;
        }

        protected override void PopToRootActivity()
        {
            base.PopToRootActivity();

            // After the base handling, the view model is also asked to close this page.
            ViewModel.CloseActivity();
        }

        //Event methods

        void CloseActivity()
        {
            Finish();
        }

        void GoToLoginPage()
        {
            ViewModel.NavigateTo<LoginViewModel>();
        }

        /// <summary>
        /// Called when a sync ends. It does nothing unless a subclass overrides it.
        /// </summary>
        protected virtual void ReloadTable() { }

        #region gestione fab
        /// <summary>
        /// inizializzo il bottone in tutti casi tranne nella chiamata (perchè non deve girare e tutovolte non deve girare se passa il parametro)
        /// </summary>
        /// <param name="bundle"></param>
        protected void initFab(Bundle bundle)
        {
            // With no bundle, the speed-dial state starts from defaults. Otherwise it is read back
            // under the keys OnSaveInstanceState writes, and a missing key reads as false or 0.
            fab.Visibility = ViewStates.Visible;

            //usato FAB di default
            if (bundle == null)
            {
                fabHidden = false;
                inClickMode = true;
                iconSelected = 0;
                colourSelected = 0;
                speedDialColoursEnabled = false;
                speedDialOptionalCloseEnabled = false;
            }
            else
            {
                fabHidden = bundle.GetBoolean("fabHidden");
                inClickMode = bundle.GetBoolean("inClickMode");
                iconSelected = bundle.GetInt("iconSelected");
                colourSelected = bundle.GetInt("colourSelected");
                speedDialColoursEnabled = bundle.GetBoolean("speedDialColoursEnabled");
                speedDialOptionalCloseEnabled = bundle.GetBoolean("speedDialOptionalCloseEnabled");
            }

            if (bundle != null)
            {
                fab.setIcon(Resource.Drawable.ic_verum_button);
                fab.setBackgroundColour(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.justOrange));
            }
            // The icon and orange background are applied on every call, whether or not a bundle
            // was passed.
            fab.setIcon(AndroidX.Core.Content.ContextCompat.GetDrawable(this, Resource.Drawable.ic_verum_button));
            fab.setBackgroundColour(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.justOrange));

            if (_listActionFabButton == null)
                _listActionFabButton = new List<Tuple<int, string>>();

            // A new adapter is built on each call and receives the current list by reference.
            adapterFab = new SpeedDialAdapter();
            adapterFab.listActionButton = _listActionFabButton;
            fab.setMenuAdapter(adapterFab);

            // Taps on speed-dial items arrive as their list position, e.g. the first entry added
            // is 0.
            adapterFab.actionClickPosition += SelectActionButton;
        }

        /// <summary>
        /// Bridges the page's list of (drawable id, label) pairs to the speed-dial menu. It keeps a
        /// parallel list of the MenuItem objects it builds so that changeActionButton can edit them
        /// later.
        /// </summary>
        public class SpeedDialAdapter : SpeedDialMenuAdapter
        {
            public Action<int> actionClickPosition;

            public List<Tuple<int, string>> listActionButton;
            public List<MenuItem> listMenuItemView;

            public bool fabHidden;
            public int iconSelected;
            public bool speedDialOptionalCloseEnabled;

            public SpeedDialAdapter() { }

            public override int getCount()
            {
                // Rebuilds listMenuItemView with placeholder items whenever its size differs from
                // the action list, e.g. after a third action joins two. Items built earlier are
                // discarded. listActionButton must be set before this runs.
                if (listMenuItemView == null || listMenuItemView.Count != listActionButton.Count)
                {
                    listMenuItemView = new List<MenuItem>(listActionButton.Count);
                    for(int i=0;i<listActionButton.Count;i++)
                        listMenuItemView.Add(new MenuItem());
                }

                return listActionButton.Count;
            }

            public override MenuItem getViews(Context context, int position)
            {
                MenuItem item = new MenuItem();

                if (position > listActionButton.Count)
                {
                    Log.Wtf("fab create item menu", "Okay, something went *really* wrong.");
                    return item;
                }
                
                // The item built here is stored at its position in listMenuItemView, which
                // getCount must already have sized.
                var elem = listActionButton[position];
                var imageView = new ImageView(context);
                imageView.SetImageResource(elem.Item1);

                item.iconView = imageView;
                item.labelString = elem.Item2;
                listMenuItemView[position] = item;

                return item;
            }

            public override int getBackgroundColour(int position)
            {
                // Every item gets a white background regardless of position.
                return (int)Android.Graphics.Color.White;
            }

            public override bool onMenuItemClick(int position)
            {
                // The click is always reported as handled, even when nothing is subscribed.
                actionClickPosition?.Invoke(position);
                return true;
            }

            public override bool rotateFab()
            {
                // The main button rotates only while iconSelected is 0, its default.
                return iconSelected == 0;
            }

            public override bool isEnabled()
            {
                return true;
            }
        }

        /// <summary>
        /// Entries are appended to the shared list, so their order fixes the positions passed to
        /// SelectActionButton.
        /// </summary>
        public void addActionButton(int resDraw, string labelString = null)
        {
            if (_listActionFabButton == null)
                _listActionFabButton = new List<Tuple<int, string>>();

            _listActionFabButton.Add(new Tuple<int, string>(resDraw, labelString));
        }

        /// <summary>
        /// Edits the already built item views in place. It needs initFab to have run and relies on
        /// getViews having stored the item at that position. Positions at or beyond the count are
        /// logged instead.
        /// </summary>
        public void changeActionButton(int position, int resDraw, string labelString = null)
        {
            if (position < adapterFab.getCount())
            {
                adapterFab.listMenuItemView[position].iconView.SetImageResource(resDraw);
                adapterFab.listMenuItemView[position].labelView.Text = labelString;
            }
            else
                Log.Error("fab_button", "error : changeActionButton out of range");
        }

        /// <summary>
        /// Empties the shared list in place, so the adapter sees an empty menu while keeping the
        /// same list object.
        /// </summary>
        public void RemoveFabButton()
        {
            if (_listActionFabButton != null)
                _listActionFabButton.Clear();
        }

        /// <summary>
        /// Receives the tapped entry's position. It does nothing unless a subclass overrides it.
        /// </summary>
        protected virtual void SelectActionButton(int position) { }
        #endregion

        #region gestione chiusura applicazione in caso di background con presenza di fab aperto
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // These keys must match the ones initFab reads, or the restored speed-dial state falls
            // back to false or 0.
            outState.PutBoolean("fabHidden", fabHidden);
            outState.PutBoolean("inClickMode", inClickMode);
            outState.PutInt("iconSelected", iconSelected);
            outState.PutInt("colourSelected", colourSelected);
            outState.PutBoolean("speedDialColoursEnabled", speedDialColoursEnabled);
            outState.PutBoolean("speedDialOptionalCloseEnabled", speedDialOptionalCloseEnabled);
        }
        #endregion
    }
}
