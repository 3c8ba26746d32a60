/*
 * Renders clients in the shared chooser cell with a visible checkbox, ticked for each client whose
 * Id appears in RelazioniEnabledList. The list reference is public, so a caller can add or remove
 * Ids and then refresh the adapter to redraw the ticks. The adapter itself never changes the list.
 * Each row shows coloured initials, the full name and the city with its province. The action text,
 * row-state icon and label are hidden on every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Adapter
{

    public class ChooseClienteRelazioniAdapter : BaseCellAdapter<Cliente>
    {
        public IList<Guid> RelazioniEnabledList;

        public ChooseClienteRelazioniAdapter(Activity context, IList<Cliente> items,IList<Guid> relazioniEnabled)
            : base(context, items)
        {
            RelazioniEnabledList = relazioniEnabled;
        }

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
            var clienteLable = view.FindViewById<TextView>(Resource.Id.clienteLabel);
            var clienteActionText = view.FindViewById<TextView>(Resource.Id.clienteActionTextView);
            var rowstateIcon = view.FindViewById<ImageView>(Resource.Id.rowstate_icon);


            // These are set on every bind, so a recycled cell never shows the action text or the
            // state icon and always shows the checkbox.
            clienteActionText.Visibility = ViewStates.Gone;
            rowstateIcon.Visibility = ViewStates.Gone;
            selectedCheckbox.Visibility = ViewStates.Visible;

            var item = items[position];
            string initials = StringHelper.GetClienteInitials(item.Nome, item.Cognome);

            clienteIconText.Text = initials;

            // Tinting the initials background is done only on API 21 and later.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
            {
                ViewCompat.SetBackgroundTintList(clienteIconText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(initials)));
            }

                clienteName.Text = $"{item.Nome} {item.Cognome}";
                var indirizzoText = item.Citta;
                // Province is added in parentheses after the city, as in "Town (TT)". An empty
                // province leaves the city text alone.
                if (!String.IsNullOrEmpty(item.Provincia))
                {
                    indirizzoText += $" ({item.Provincia})";
                }

                clienteCitta.Text = indirizzoText;

                clienteLable.Text = "";
                clienteLable.Visibility = ViewStates.Gone;

                // Checked is assigned in both branches because a recycled cell keeps the previous
                // row's tick.
                if (RelazioniEnabledList.Contains(item.Id))
                {
                    selectedCheckbox.Checked = true;
                }
                else
                {
                    selectedCheckbox.Checked = false;
                }
     

            return view;
        }
    }
}
