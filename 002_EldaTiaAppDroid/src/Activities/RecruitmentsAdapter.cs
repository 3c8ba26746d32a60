/*
 * Fills one recruitment row per item. It reuses the recycled view the list passes in, or inflates
 * item_recruitments when there is none, and takes the item count and lookups by position from the
 * base adapter.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// The user's recruitments: name, creation date and the state description.
    /// </summary>
    public class RecruitmentsAdapter : BaseCellAdapter<Reclutamento>
    {
        public RecruitmentsAdapter(Activity context, List<Reclutamento> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_recruitments, null);
            }

            var nameText = view.FindViewById<TextView>(Resource.Id.recruitmentNameText);
            var dateText = view.FindViewById<TextView>(Resource.Id.recruitmentDateText);
            var stateText = view.FindViewById<TextView>(Resource.Id.recruitmentStateText);

            var item = items[position];
            // The name and surname are joined by a single space, and a null part becomes empty
            // text in the interpolation.
            nameText.Text = $"{item.NOME} {item.COGNOME}";
            // The creation date is written as two-digit day, two-digit month and four-digit year,
            // separated by slashes.
            dateText.Text = item.CREATO_IL.ToString("dd/MM/yyyy");
            stateText.Text = item.RECLUTAMENTO_DESCRIZIONE;

            return view;
        }
    }
}
