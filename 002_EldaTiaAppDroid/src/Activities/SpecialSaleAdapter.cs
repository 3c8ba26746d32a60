/*
 * Binds each active special sale to a reused or newly inflated item_special_sale row. It fills the
 * description, product and weeks texts, and shows the closed marker when the sale's open flag is
 * off.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Special sales open to the user: description, product and the weeks it can be booked for;
    /// closed sales are marked.
    /// </summary>
    public class SpecialSaleAdapter : BaseCellAdapter<VenditeSpecialiAttiveTotali>
    {
        public SpecialSaleAdapter(Activity context, List<VenditeSpecialiAttiveTotali> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_special_sale, null);
            }

            var descriptionText = view.FindViewById<TextView>(Resource.Id.specialSaleDescriptionText);
            var productText = view.FindViewById<TextView>(Resource.Id.specialSaleProductText);
            var weeksText = view.FindViewById<TextView>(Resource.Id.specialSaleWeeksText);
            var closedText = view.FindViewById<TextView>(Resource.Id.specialSaleClosedText);

            var item = items[position];
            descriptionText.Text = item.DESCR_VSP;
            productText.Text = item.DES_ART;
            // Builds the localized week label, a colon, then the entries of GetArrayListaSettimane
            // joined by comma and space; for example, entries 12 and 13 give "<label>: 12, 13".
            weeksText.Text = $"{context.GetString(Resource.String.week)}: {string.Join(", ", item.GetArrayListaSettimane())}";
            // The marker is set in both directions on every call, because a reused row may still
            // show the previous sale's visibility.
            closedText.Visibility = item.OPEN_VSP ? ViewStates.Gone : ViewStates.Visible;

            return view;
        }
    }
}
