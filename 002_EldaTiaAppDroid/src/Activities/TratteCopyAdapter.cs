/*
 * Binds each route of the week being copied to an item_tratte_copy row that shows coloured
 * initials, name and address. Unlike the route list, it has no checkbox, markers or fading.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Droid.Adapter;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Routes of the week chosen for copying: initials, name and route of each consultant. The
    /// list is null until the server has answered, which shows no rows.
    /// </summary>
    public class TratteCopyAdapter : BaseCellAdapter<TrattaCopiaIncaricataCell>
    {
        public TratteCopyAdapter(Activity context, List<TrattaCopiaIncaricataCell> items)
            : base(context, items)
        {
        }

        /// <summary>
        /// A recycled view is reused as it is; each of the three texts is overwritten here, so
        /// nothing from a previous row remains.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_tratte_copy, null);
            }

            var initialsText = view.FindViewById<TextView>(Resource.Id.trattaCopyInitialsText);
            var nameText = view.FindViewById<TextView>(Resource.Id.trattaCopyNameText);
            var addressText = view.FindViewById<TextView>(Resource.Id.trattaCopyAddressText);

            // The list asks for rows only while Count is above zero, and the base Count is zero
            // for a null list, so this indexer is never reached before the server answers.
            var item = items[position];
            initialsText.Text = item.Initials;
            // The tint is applied only from Lollipop on; older versions keep the layout's
            // background for the initials.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(initialsText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(item.Initials)));
            }
            nameText.Text = item.NameToShow;
            addressText.Text = item.AddressDesc;

            return view;
        }
    }
}
