/*
 * Binds each assigned route to an item_tratte row: coloured initials, name, address, the recruit
 * and changed markers, an optional selection checkbox and a faded look for disabled rows. The
 * multi-select flag is only set in the constructor, so switching mode requires a new adapter.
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
    /// Consultants of the week with their route: initials, name, route and whether they are a
    /// new recruit; changed rows are marked. In multi-select mode each row has a checkbox for
    /// Selected. Rows whose state no longer allows changes are drawn faded.
    /// </summary>
    public class TratteAdapter : BaseCellAdapter<TrattaIncaricata>
    {
        private bool multiSelectMode;

        public TratteAdapter(Activity context, List<TrattaIncaricata> items, bool multiSelectMode)
            : base(context, items)
        {
            this.multiSelectMode = multiSelectMode;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_tratte, null);
            }

            var selectedCheckbox = view.FindViewById<CheckBox>(Resource.Id.trattaSelectedCheckbox);
            var initialsText = view.FindViewById<TextView>(Resource.Id.trattaInitialsText);
            var nameText = view.FindViewById<TextView>(Resource.Id.trattaNameText);
            var addressText = view.FindViewById<TextView>(Resource.Id.trattaAddressText);
            var reclutaText = view.FindViewById<TextView>(Resource.Id.trattaReclutaText);
            var changedIcon = view.FindViewById<ImageView>(Resource.Id.trattaChangedIcon);

            var item = items[position];
            initialsText.Text = item.Initials;
            // The initials tint is applied only on Lollipop and later, so older versions keep the
            // layout's own background.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(initialsText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(item.Initials)));
            }
            nameText.Text = item.NameToShow;
            addressText.Text = item.AddressDesc;
            reclutaText.Visibility = item.Recluta ? ViewStates.Visible : ViewStates.Gone;
            changedIcon.Visibility = item.Changed ? ViewStates.Visible : ViewStates.Gone;

            // Visibility and checked state are set on every call, so a recycled row does not keep
            // the previous item's box. Checked is set even while the box is hidden.
            selectedCheckbox.Visibility = multiSelectMode ? ViewStates.Visible : ViewStates.Gone;
            selectedCheckbox.Checked = item.Selected;

            // Rows whose IsEnable is false draw at half opacity, and enabled rows set the opacity
            // back to full, which undoes fading left on a recycled view.
            view.Alpha = item.IsEnable ? 1f : 0.5f;

            return view;
        }
    }
}
