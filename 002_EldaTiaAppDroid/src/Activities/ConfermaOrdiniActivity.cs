/*
 * Wraps an order-confirmation web page and bridges its script events to native actions. A call
 * request from the page opens a confirmation dialog and dials only on OK; an open-order request
 * navigates through ViewModel.GoToOrderInc. The toolbar menu reloads the page or switches filters:
 * each filter is stored in ViewModel.Filter, its URL is loaded, and SetCheckedFilter then syncs
 * the menu's check marks. Returning to the activity reloads the page with the refresh URL.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Webkit;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using System;
using static EldaTia.App.Core.ViewModels.ConfermaOrdiniViewModel;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Orientation and screen-size changes are handled without recreating the activity, so the
    /// loaded page is kept; the screen is also locked to portrait.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ConfermaOrdiniActivity : JustWrapperWebViewActivity<ConfermaOrdiniViewModel>
    {
        public ConfermaOrdiniActivity()
        { }

        protected override void OnCreate(Bundle savedInstanceState)
        {           
            base.OnCreate(savedInstanceState);

            // The number from the page fills the message placeholder. The call starts only from
            // the OK action, and cancelling does nothing because its action is null.
            javascriptInterface.OnCallInc += (numCellInc) =>
            {
                ViewModel.OnDefaultMessage(GetString(Resource.String.caption_chiama_inc),
                                  string.Format(GetString(Resource.String.message_chiama_inc), numCellInc),
                                  GetString(Resource.String.alert_ok),
                                  GetString(Resource.String.alert_cancel),
                                  () => {
                                      Utilities.startPhoneCall(this, numCellInc); },
                                  null);
            };

            // The page supplies the company, INC and week codes that GoToIncOrder forwards.
            javascriptInterface.OnOpenOrderInc += GoToIncOrder;

            webView.RequestFocus();
        }

        private void GoToIncOrder(string codAzi, string codInc, string codWeek)
        {
            // Forwards the page's three codes unchanged, with false as the first argument and
            // fromConfirm set to true.
            ViewModel.GoToOrderInc(false, codAzi, codInc, codWeek, fromConfirm: true);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            // Coming back to this activity after it was stopped reloads with the refresh URL, not
            // with the AppCallString used by the refresh menu item.
            webView.LoadUrl(ViewModel.AppRefreshString);
        }

        protected override void InflateRightButton()
        {
            base.InflateRightButton();

            toolbar.InflateMenu(Resource.Menu.conferma_ordini_menu);
            // Called right after inflation so the initial check marks reflect the filter already
            // stored in the view model.
            SetCheckedFilter();

            toolbar.MenuItemClick += (sender, e) =>
            {
                var itemId = e.Item.ItemId;
                
                // Each filter case stores the new filter before loading its URL, so the
                // SetCheckedFilter call after the switch shows the new choice. For example,
                // tapping "active" sets ACTIVE, loads CallAppFilterString(ACTIVE), and leaves only
                // that item checked.
                switch(itemId)
                {
                    case Resource.Id.ordini_menu_aggiorna:
                        webView.LoadUrl(ViewModel.AppCallString);
                        break;
                    case Resource.Id.ordini_menu_filter_all:
                        ViewModel.Filter = ConfermaOrdiniFilterState.ALL;
                        webView.LoadUrl(ViewModel.CallAppFilterString(ConfermaOrdiniFilterState.ALL));
                        break;
                    case Resource.Id.ordini_menu_filter_active:
                        ViewModel.Filter = ConfermaOrdiniFilterState.ACTIVE;
                        webView.LoadUrl(ViewModel.CallAppFilterString(ConfermaOrdiniFilterState.ACTIVE));
                        break;
                    case Resource.Id.ordini_menu_filter_completed:
                        ViewModel.Filter = ConfermaOrdiniFilterState.COMPLETED;
                        webView.LoadUrl(ViewModel.CallAppFilterString(ConfermaOrdiniFilterState.COMPLETED));
                        break;
                    default:
                        break;
                }

                // Also runs for the refresh item and unknown items, where it leaves the check
                // marks unchanged.
                SetCheckedFilter();
            };

            // The overflow button is replaced by a filter icon tinted black with SrcIn, and the
            // refresh icon gets the same tint; the null-conditionals skip the tint when the item
            // or its icon is missing.
            var icon = GetDrawable(EldaTia.App.Droid.Resource.Drawable.ic_filter_list_black_24dp);
            icon.SetColorFilter(BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat((int)Color.Black, BlendModeCompat.SrcIn));
            toolbar.OverflowIcon = icon;
            toolbar.Menu.FindItem(Resource.Id.ordini_menu_aggiorna)?.Icon?.SetColorFilter(BlendModeColorFilterCompat.CreateBlendModeColorFilterCompat((int)Color.Black, BlendModeCompat.SrcIn));

        }

        /// <summary>
        /// Each filter item is both checked and checkable only when it matches ViewModel.Filter;
        /// the others become non-checkable, so only the current filter shows a check mark.
        /// </summary>
        private void SetCheckedFilter()
        {
            toolbar.Menu.FindItem(Resource.Id.ordini_menu_filter_all)?.SetChecked(ViewModel.Filter == ConfermaOrdiniFilterState.ALL);
            toolbar.Menu.FindItem(Resource.Id.ordini_menu_filter_all)?.SetCheckable(ViewModel.Filter == ConfermaOrdiniFilterState.ALL);
            toolbar.Menu.FindItem(Resource.Id.ordini_menu_filter_active)?.SetChecked(ViewModel.Filter == ConfermaOrdiniFilterState.ACTIVE);
            toolbar.Menu.FindItem(Resource.Id.ordini_menu_filter_active)?.SetCheckable(ViewModel.Filter == ConfermaOrdiniFilterState.ACTIVE);
            toolbar.Menu.FindItem(Resource.Id.ordini_menu_filter_completed)?.SetChecked(ViewModel.Filter == ConfermaOrdiniFilterState.COMPLETED);
            toolbar.Menu.FindItem(Resource.Id.ordini_menu_filter_completed)?.SetCheckable(ViewModel.Filter == ConfermaOrdiniFilterState.COMPLETED);
        }

        protected override void ToolbarTitleSize()
        {
            // Sets the toolbar title to a fixed 16 sp for this screen.
            titleToolbar.SetTextSize(ComplexUnitType.Sp, 16);
        }

    }
}
