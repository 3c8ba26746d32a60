using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// Lists the products a customer bought, grouped by party: a header row per party (hostess and
    /// date) followed by its products. Pages of parties are loaded into the view model's
    /// fetchable list and the rows are rebuilt from it after each page.
    /// </summary>
    public class ClientItemsAdapter : BaseAdapter<ClientItemParty>
    {
        private const int ROW_PARTY = 0, ROW_ITEM = 1;
        private Activity context;
        private ClientiItemPartyFetchableList fetchableList;
        private bool fetching;

        /// <summary>
        /// The rows as shown: party headers and the products under each.
        /// </summary>
        public List<ClientItemParty> items = new List<ClientItemParty>();

        public ClientItemsAdapter(Activity context, ClientiItemPartyFetchableList fetchableList)
        {
            this.context = context;
            this.fetchableList = fetchableList;
            RefreshItems();
        }

        public override ClientItemParty this[int position] => items[position];
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;
        public override int ViewTypeCount => 2;
        public override int GetItemViewType(int position) => items[position] is ClientItem ? ROW_ITEM : ROW_PARTY;

        /// <summary>
        /// Counts the customer's parties, then loads the first page when there are any.
        /// </summary>
        public void Initialize(string clienteId)
        {
            // Loaded off the UI thread; the count and the fetch complete within Execute.
            Task.Run(() =>
            {
                fetchableList.CountItemsCommand.Execute(clienteId);
                if (fetchableList.MaxLoadableItemsCount > 0)
                {
                    Fetch(clienteId);
                }
            });
        }

        /// <summary>
        /// Loads the next page of parties. A call while a page is still loading is ignored, so
        /// the same page is not added twice.
        /// </summary>
        public void FetchList(string clienteId)
        {
            Task.Run(() => Fetch(clienteId));
        }

        private void Fetch(string clienteId)
        {
            if (fetching)
                return;
            fetching = true;
            try
            {
                fetchableList.FetchItemsCommand.Execute(clienteId);
            }
            finally
            {
                fetching = false;
            }
            context.RunOnUiThread(() =>
            {
                RefreshItems();
                NotifyDataSetChanged();
            });
        }

        private void RefreshItems()
        {
            var rows = new List<ClientItemParty>();
            foreach (var party in fetchableList.GroupingListByParty)
            {
                var first = party.First();
                rows.Add(new ClientItemParty(first.PartyID, first.PdcName, first.PartyDate));
                rows.AddRange(party);
            }
            items = rows;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_client_items, null);
            }

            var partyHeader = view.FindViewById<LinearLayout>(Resource.Id.clientItemPartyHeader);
            var partyName = view.FindViewById<TextView>(Resource.Id.clientItemPartyName);
            var partyDate = view.FindViewById<TextView>(Resource.Id.clientItemPartyDate);
            var productRow = view.FindViewById<LinearLayout>(Resource.Id.clientItemProductRow);
            var productName = view.FindViewById<TextView>(Resource.Id.clientItemProductName);
            var productQty = view.FindViewById<TextView>(Resource.Id.clientItemProductQty);
            var topStar = view.FindViewById<ImageView>(Resource.Id.clientItemTopStar);

            var row = items[position];
            if (row is ClientItem product)
            {
                partyHeader.Visibility = ViewStates.Gone;
                productRow.Visibility = ViewStates.Visible;
                productName.Text = product.ItemName;
                productQty.Text = $"x{product.Qty}";
                topStar.Visibility = product.IsTopStar ? ViewStates.Visible : ViewStates.Gone;
            }
            else
            {
                productRow.Visibility = ViewStates.Gone;
                partyHeader.Visibility = ViewStates.Visible;
                partyName.Text = row.PdcName;
                partyDate.Text = row.PartyDate.ToString("dd/MM/yyyy");
            }

            return view;
        }
    }
}
