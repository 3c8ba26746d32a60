/*
 * Lists special-sale items in a grid and opens the detail page for the tapped item. The adapter is
 * built once over the view model's SalesItems; on every resume the list is handed to the adapter
 * again, the adapter is told to redraw, and an empty-state panel is shown when the list has no
 * items. A tap shows the loading indicator before navigating, and the next OnResume hides it
 * again.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.ViewModels;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "SpecialSalesImgActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SpecialSalesImgActivity : BasePageActivity<SpecialSalesImgViewModel>
    {
        SpecialSaleImgAdapter adapterGrid;
        View contentNotFoundView;
        TextView titleNotFoundLabel;
        GridView gridSpecialSales;
        TextView textNotFoundLabel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LayoutInflater.Inflate(Resource.Layout.special_sales_layout_img, frameLayout);

            SetToolBar();
            InitializeUI();
            SetHandlers();
        }

        private void SetHandlers() {
            gridSpecialSales.ItemClick += GridSpecialSales_ItemClick;
        }


        private void InitializeUI()
        {
            contentNotFoundView = FindViewById<RelativeLayout>(Resource.Id.contentNotFound);
            titleNotFoundLabel = FindViewById<TextView>(Resource.Id.titleNotFound);
            titleNotFoundLabel.Text = GetString(Resource.String.specialSales_ItemNoFound);
            textNotFoundLabel = FindViewById<TextView>(Resource.Id.textNotFoundLabel);
            textNotFoundLabel.Text = ViewModel.NoItemText;

            // The adapter is created before the grid is looked up and assigned; ReloadTable later
            // replaces its items with the current SalesItems.
            adapterGrid = new SpecialSaleImgAdapter(this, ViewModel.SalesItems);
            gridSpecialSales = FindViewById<GridView>(Resource.Id.specSales_Grid);
            gridSpecialSales.Adapter = adapterGrid;
        }

        private void SetToolBar()
        {
            titleToolbar.Text = GetString(Resource.String.shoppingCart_SpecialSales);
        }

        /// <summary>
        /// e.Position indexes SalesItems directly, so the grid and the list must stay in the same
        /// order, which ReloadTable keeps by giving the adapter that same list.
        /// </summary>
        private void GridSpecialSales_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ShowUILoadingIndicator();
            ViewModel.GoToSpecialSaleDetailPage(ViewModel.SalesItems[e.Position]);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reloading on resume picks up any change made on the detail page; hiding the
            // indicator afterwards ends the one started by a grid tap.
            ReloadTable();
            HideUILoadingIndicator();
        }

        protected override void ReloadTable()
        {
            SetPageLayout();
            // The list is handed over again before NotifyDataSetChanged so the grid redraws from
            // the current SalesItems.
            adapterGrid.items = ViewModel.SalesItems;
            adapterGrid.NotifyDataSetChanged();
        }

        /// <summary>
        /// With one or more items the empty panel is hidden; with zero it is shown and its text
        /// refreshed from NoItemText.
        /// </summary>
        private void SetPageLayout()
        {
            if (ViewModel.SalesItems.Count > 0)
            {
                contentNotFoundView.Visibility = ViewStates.Gone;
            }
            else
            {
                contentNotFoundView.Visibility = ViewStates.Visible;
                textNotFoundLabel.Text = ViewModel.NoItemText;
            }

        }

    }
}
