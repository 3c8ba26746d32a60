using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Droid.Activities;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Src.ListAdapter
{
    /// <summary>
    /// The user's leads. items is the view model's list, which grows page by page; items_search is
    /// what the rows show: the whole list, or the matches while a search is typed. Out of search,
    /// while the server has more leads than are loaded, one more row at the end offers to load the
    /// next page; it has no item, which is how the activity tells it apart.
    /// </summary>
    public class IndividuazioniAdapter : BaseAdapter<Individuazioni>
    {
        private IndividuazioniActivity context;
        private List<Individuazioni> items;
        private string searchText;

        public List<Individuazioni> items_search;
        public bool isSearching;

        public IndividuazioniAdapter(IndividuazioniActivity context, List<Individuazioni> items)
        {
            this.context = context;
            RefreshList(items);
        }

        public override Individuazioni this[int position] => items_search[position];

        public override int Count => items_search.Count + (HasMoreRow ? 1 : 0);

        public override long GetItemId(int position) => position;

        private bool HasMoreRow => !isSearching && items.Count < context.ViewModel.CountMaxIndividuazioni;

        /// <summary>
        /// Takes the list to show; a search in progress is applied to it again.
        /// </summary>
        public void RefreshList(List<Individuazioni> list)
        {
            items = list;
            Search(searchText);
        }

        /// <summary>
        /// Keeps the leads whose name, address, town, phone or e-mail contain the text; the text is
        /// expected in lower case. Empty or null text shows every lead again.
        /// </summary>
        public void Search(string text)
        {
            searchText = text;
            isSearching = !string.IsNullOrEmpty(text);
            if (!isSearching)
            {
                // The same list instance, so pages the view model appends show after
                // NotifyDataSetChanged.
                items_search = items;
            }
            else
            {
                items_search = items.Where(x => Matches(x, text)).ToList();
            }
            NotifyDataSetChanged();
        }

        private static bool Matches(Individuazioni item, string text)
        {
            return new[] { item.DisplayName, item.Address, item.Country, item.Province, item.Cellular, item.Phone, item.Email }
                .Any(field => field != null && field.ToLower().Contains(text));
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_individuazioni, null);
            }

            var itemContainer = view.FindViewById<LinearLayout>(Resource.Id.indiItemContainer);
            var loadMoreText = view.FindViewById<TextView>(Resource.Id.indiLoadMoreText);

            if (position >= items_search.Count)
            {
                itemContainer.Visibility = ViewStates.Gone;
                loadMoreText.Visibility = ViewStates.Visible;
                return view;
            }

            itemContainer.Visibility = ViewStates.Visible;
            loadMoreText.Visibility = ViewStates.Gone;

            var initialsText = view.FindViewById<TextView>(Resource.Id.indiInitialsText);
            var nameText = view.FindViewById<TextView>(Resource.Id.indiNameText);
            var addressText = view.FindViewById<TextView>(Resource.Id.indiAddressText);
            var dateText = view.FindViewById<TextView>(Resource.Id.indiDateText);
            var stateText = view.FindViewById<TextView>(Resource.Id.indiStateText);

            var item = items_search[position];
            initialsText.Text = item.Initials;
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(initialsText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(item.Initials)));
            }
            nameText.Text = item.DisplayName;
            addressText.Text = item.AddressAndCountryFormatted;
            dateText.Text = item.CreatedDateFormatted;
            stateText.Text = new IndividuazioniUtils().DecodeStato(item.State);

            return view;
        }
    }
}
