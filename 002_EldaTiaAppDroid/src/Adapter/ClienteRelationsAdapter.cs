/*
 * Draws each relation of a customer in the shared cell_choose_cliente row. Every view that only
 * the picker uses is hidden on each call, leaving the initials badge, full name and town. The
 * province is added to the town only when it is present.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Core.View;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// Lists the customers related to a customer, drawn like the customer picker rows: coloured
    /// initials, name and town. Clicks and the swipe-menu delete read the relation from items.
    /// </summary>
    public class ClienteRelationsAdapter : BaseCellAdapter<ClienteRelazioneItem>
    {
        public ClienteRelationsAdapter(Activity context, List<ClienteRelazioneItem> items)
            : base(context, items)
        {
        }

        /// <summary>
        /// A recycled view is reused as it is, so every view the row may have shown before is
        /// either overwritten or hidden below.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.cell_choose_cliente, null);
            }

            var selectedCheckbox = view.FindViewById<CheckBox>(Resource.Id.clienteSelectedCheckbox);
            var clienteIconText = view.FindViewById<TextView>(Resource.Id.clienteIconText);
            var clienteName = view.FindViewById<TextView>(Resource.Id.clienteNameText);
            var clienteCitta = view.FindViewById<TextView>(Resource.Id.clienteCitta);
            var clienteLabel = view.FindViewById<TextView>(Resource.Id.clienteLabel);
            var clienteActionText = view.FindViewById<TextView>(Resource.Id.clienteActionTextView);
            var rowstateIcon = view.FindViewById<ImageView>(Resource.Id.rowstate_icon);
            var rowstateIcon_1 = view.FindViewById<ImageView>(Resource.Id.rowstate_icon_1);
            var starIcon = view.FindViewById<ImageView>(Resource.Id.imageImportant);

            // The shared cell's picker parts have no use in a relation row.
            selectedCheckbox.Visibility = ViewStates.Gone;
            clienteLabel.Visibility = ViewStates.Gone;
            clienteActionText.Visibility = ViewStates.Gone;
            rowstateIcon.Visibility = ViewStates.Gone;
            rowstateIcon_1.Visibility = ViewStates.Gone;
            starIcon.Visibility = ViewStates.Gone;

            // The hiding above runs before the item is read and regardless of its contents, so
            // each reused row starts from the same reset state.
            var item = items[position];
            clienteIconText.Text = item.ClienteInitials;
            // Tinting the initials badge requires Lollipop or later; earlier versions show the
            // untinted background.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(clienteIconText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(item.ClienteInitials)));
            }

            // The name and surname are joined with a space, and a null part becomes empty text.
            clienteName.Text = $"{item.ClienteRelazioneNome} {item.ClienteRelazioneCognome}";
            // The province is added in brackets only when it is non-empty; for example, town
            // "Roma" with province "RM" shows "Roma (RM)", while an empty province leaves just
            // "Roma".
            var cittaText = item.ClienteRelazioneCitta;
            if (!String.IsNullOrEmpty(item.ClienteRelazioneProvincia))
            {
                cittaText += $" ({item.ClienteRelazioneProvincia})";
            }
            clienteCitta.Text = cittaText;

            return view;
        }
    }
}
