using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Agents a lead can be assigned to, nearest first as the server sends them: initials, name,
    /// distance, town and the leads assigned to the agent in the last 90 days. The box shows
    /// isSelected, which the activity toggles on each tap.
    /// </summary>
    public class IndiDetailDistancesAdapter : BaseCellAdapter<IndividuazioniAssign>
    {
        public IndiDetailDistancesAdapter(Activity context, List<IndividuazioniAssign> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_indi_detail_distance, null);
            }

            var selectedCheckbox = view.FindViewById<CheckBox>(Resource.Id.distanceSelectedCheckbox);
            var initialsText = view.FindViewById<TextView>(Resource.Id.distanceInitialsText);
            var nameText = view.FindViewById<TextView>(Resource.Id.distanceNameText);
            var infoText = view.FindViewById<TextView>(Resource.Id.distanceInfoText);
            var assignedText = view.FindViewById<TextView>(Resource.Id.distanceAssignedText);

            var item = items[position];
            // Initials splits NameAG on its double space, as the server writes "SURNAME  NAME".
            initialsText.Text = item.Initials;
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(initialsText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(item.Initials)));
            }
            nameText.Text = item.NameAG?.Replace("  ", " ");
            infoText.Text = $"{item.InfoDistance} - {item.CountryAG}";
            assignedText.Text = $"Assegnate negli ultimi 90 giorni: {item.AssignedInLast90Days}";
            selectedCheckbox.Checked = item.isSelected;

            return view;
        }
    }
}
