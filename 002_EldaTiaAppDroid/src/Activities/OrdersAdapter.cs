using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Weekly orders of a consultant, loaded page by page into the view model's fetchable list.
    /// items is the loaded orders plus, while the server has more, a last placeholder row
    /// (IsLoadingRow) that offers the next page and shows a progress bar while it loads.
    /// </summary>
    public class OrdersAdapter : BaseAdapter<Order>
    {
        private Activity context;
        private OrdersItemFetchableList orders;
        private bool fetching;
        private bool loading;

        public List<Order> items = new List<Order>();

        public OrdersAdapter(Activity context, OrdersItemFetchableList orders)
        {
            this.context = context;
            this.orders = orders;
            RefreshLoadedList(false);
        }

        public override Order this[int position] => items[position];
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;

        /// <summary>
        /// Rebuilds the rows from the loaded orders. loading tells whether a page is on its way,
        /// which the placeholder row shows.
        /// </summary>
        public void RefreshLoadedList(bool loading)
        {
            this.loading = loading;
            var rows = new List<Order>(orders.Items);
            if (orders.RemainingVisibileItemsCount != 0)
            {
                rows.Add(new Order(null, null, null, null, true));
            }
            items = rows;
        }

        /// <summary>
        /// Loads the next page of orders. A call while a page is still loading is ignored, so the
        /// same page is not added twice.
        /// </summary>
        public void FetchList(string codInc)
        {
            if (fetching)
                return;
            fetching = true;
            RefreshLoadedList(true);
            NotifyDataSetChanged();

            // The page is loaded off the UI thread; the fetch completes within Execute.
            Task.Run(() =>
            {
                try
                {
                    orders.FetchItemsCommand.Execute(codInc);
                }
                finally
                {
                    fetching = false;
                }
                context.RunOnUiThread(() =>
                {
                    RefreshLoadedList(false);
                    NotifyDataSetChanged();
                });
            });
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_orders, null);
            }

            var orderContainer = view.FindViewById<LinearLayout>(Resource.Id.orderContainer);
            var loadMoreContainer = view.FindViewById<LinearLayout>(Resource.Id.orderLoadMoreContainer);
            var loadMoreText = view.FindViewById<TextView>(Resource.Id.orderLoadMoreText);
            var loadMoreProgress = view.FindViewById<ProgressBar>(Resource.Id.orderLoadMoreProgress);

            var item = items[position];
            if (item.IsLoadingRow)
            {
                orderContainer.Visibility = ViewStates.Gone;
                loadMoreContainer.Visibility = ViewStates.Visible;
                loadMoreText.Visibility = loading ? ViewStates.Gone : ViewStates.Visible;
                loadMoreProgress.Visibility = loading ? ViewStates.Visible : ViewStates.Gone;
                return view;
            }

            orderContainer.Visibility = ViewStates.Visible;
            loadMoreContainer.Visibility = ViewStates.Gone;

            var weekText = view.FindViewById<TextView>(Resource.Id.orderWeekText);
            var salesText = view.FindViewById<TextView>(Resource.Id.orderSalesText);
            var countersText = view.FindViewById<TextView>(Resource.Id.orderCountersText);
            var stateText = view.FindViewById<TextView>(Resource.Id.orderStateText);
            var motivationText = view.FindViewById<TextView>(Resource.Id.orderMotivationText);

            weekText.Text = $"{context.GetString(Resource.String.week)} {item.CodWeek}";
            salesText.Text = $"{context.GetString(Resource.String.totale)} {item.Sales ?? 0}";
            countersText.Text = $"{context.GetString(Resource.String.plural_party)}: {item.NumParty ?? 0} - {context.GetString(Resource.String.plural_appointment)}: {item.NumAppointments ?? 0} - {context.GetString(Resource.String.plural_presence)}: {item.NumPresence ?? 0}";

            if (item.IsStateVisible == true)
            {
                stateText.Visibility = ViewStates.Visible;
                stateText.Text = StateText(item.State);
            }
            else
            {
                stateText.Visibility = ViewStates.Gone;
            }

            motivationText.Text = item.Motivation;
            motivationText.Visibility = string.IsNullOrEmpty(item.Motivation) ? ViewStates.Gone : ViewStates.Visible;

            return view;
        }

        private static string StateText(Order.OrderStateEnum state)
        {
            switch (state)
            {
                case Order.OrderStateEnum.ConfirmedByInc:
                    return "Confermato dall'incaricata";
                case Order.OrderStateEnum.Confirmed:
                    return "Confermato";
                case Order.OrderStateEnum.Sended:
                    return "Inviato";
                default:
                    return "Aperto";
            }
        }
    }
}
