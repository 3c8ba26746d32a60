/*
 * Lists the view model's special sales in a ListView and shows a "not found" panel with the view
 * model's text when the list is empty. A tapped row's item is handed to the view model, which
 * handles navigation to the detail page. Every OnResume calls ReloadTable, which re-reads
 * SalesItems, so the list and the panel stay current after returning from another screen.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.ViewModels;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Activity per visualizzare le vendite Speciali
    /// </summary>
    [Activity(Label = "Vendite Speciali")]
    public class SpecialSaleActivity : BasePageActivity<SpecialSalesViewModel>
    {
        #region properties
        private ListView listView;

        private SpecialSaleAdapter adapterList;

        private View contentNotFoundView;

        private TextView titleNotFoundLabel;
        private TextView textNotFoundLabel;
        #endregion

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            LayoutInflater.Inflate(Resource.Layout.layout_special_sale, frameLayout);
            titleToolbar.Text = GetString(Resource.String.listino_toolbar_title);

            //initUI
            contentNotFoundView = FindViewById<RelativeLayout>(Resource.Id.content_not_found);
            titleNotFoundLabel = FindViewById<TextView>(Resource.Id.title_not_found);
            textNotFoundLabel = FindViewById<TextView>(Resource.Id.text_not_found);

            titleNotFoundLabel.Text = GetString(Resource.String.listino_not_found_label);
            // Initial text only; SetPageLayout sets it again whenever the list is found empty.
            textNotFoundLabel.Text = ViewModel.NoItemText;

            //initUI vendite speciali
            adapterList = new SpecialSaleAdapter(this, ViewModel.SalesItems);
            listView = FindViewById<ListView>(Resource.Id.special_sale_list);
            listView.Adapter = adapterList;
            // e.Position indexes the adapter's current items, which are the rows on screen, so the
            // tapped row and the selected item match.
            listView.ItemClick += (sender, e) => HandleItemSelected(adapterList[e.Position]);
        }

        protected override void OnResume()
        {
            base.OnResume();
            ReloadTable();
        }

        #region handlers
        private void HandleItemSelected(VenditeSpecialiAttiveTotali item)
        {
            ViewModel.GoToSpecialSaleDetailPage(item);
        }
        #endregion

        #region utils
        protected override void ReloadTable()
        {
            SetPageLayout();
            // Reassigning the reference picks up a SalesItems list that the view model replaced
            // rather than changed in place; NotifyDataSetChanged then redraws the rows.
            adapterList.items = ViewModel.SalesItems;
            adapterList.NotifyDataSetChanged();
        }

        private void SetPageLayout()
        {
            // With three items the panel is hidden; with zero it is shown and its text refreshed,
            // since NoItemText may have changed since OnCreate.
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
        #endregion
    }
}
