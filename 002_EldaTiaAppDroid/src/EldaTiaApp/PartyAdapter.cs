/*
 * Fills item_party rows from items, one per PartyItem, reusing a recycled view when the list
 * passes one. Each row reads partiesSelected when it is drawn, so after the screen changes that
 * list or sets it to null, rows show the new selection only once they are drawn again. A party
 * whose PartecipantiError is set also shows an error icon.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Droid;

namespace EldaTia.App.EldaTiaApp
{
    /// <summary>
    /// The parties of the chosen week: date, place, hostess, number of participants and order
    /// total. While partiesSelected is set (selection mode) every row has a checkbox, ticked for
    /// the ids in it; null leaves selection mode.
    /// </summary>
    public class PartyAdapter : BaseAdapter<PartyItem>
    {
        private Activity context;
        public List<PartyItem> items;
        /// <summary>
        /// Null means no selection mode. An empty list shows every checkbox unticked.
        /// </summary>
        public List<Guid> partiesSelected;

        public PartyAdapter(Activity context, List<PartyItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override PartyItem this[int position] => items[position];
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_party, null);
            }

            var selectedCheckbox = view.FindViewById<CheckBox>(Resource.Id.partySelectedCheckbox);
            var dateText = view.FindViewById<TextView>(Resource.Id.partyItemDateText);
            var placeText = view.FindViewById<TextView>(Resource.Id.partyItemPlaceText);
            var hostessText = view.FindViewById<TextView>(Resource.Id.partyItemHostessText);
            var partecipantiText = view.FindViewById<TextView>(Resource.Id.partyItemPartecipantiText);
            var totalText = view.FindViewById<TextView>(Resource.Id.partyItemTotalText);
            var errorIcon = view.FindViewById<ImageView>(Resource.Id.partyItemErrorIcon);

            var item = items[position];

            selectedCheckbox.Visibility = partiesSelected != null ? ViewStates.Visible : ViewStates.Gone;
            // The null check comes first, so Contains is never called on null. A party whose Id is
            // in the list is ticked; every other party is unticked.
            selectedCheckbox.Checked = partiesSelected != null && partiesSelected.Contains(item.Id);

            // A party without a start shows no date.
            dateText.Text = item.DataOraInizio?.ToString("dd/MM/yyyy HH:mm") ?? "";
            placeText.Text = item.Luogo;
            hostessText.Text = item.PadronaDiCasa;
            // The label comes from the string resources and is followed by ": " and the count, for
            // example the title then ": 12" for twelve participants.
            partecipantiText.Text = $"{context.GetString(Resource.String.partecipants_list_title)}: {item.Partecipanti}";
            // TotaleOrdine keeps its default string formatting and follows the localized total
            // label after a single space.
            totalText.Text = $"{context.GetString(Resource.String.totale)} {item.TotaleOrdine}";
            errorIcon.Visibility = item.PartecipantiError ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }
    }
}
