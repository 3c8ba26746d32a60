using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// Lists the parties a customer took part in. The row of a party the customer hosted is
    /// titled "padrona di casa"; the others show the hostess's name.
    /// </summary>
    public class ClienteDetailPartyAdapter : BaseCellAdapter<PartyItem>
    {
        private Cliente cliente;

        public ClienteDetailPartyAdapter(Activity context, List<PartyItem> items, Cliente cliente)
            : base(context, items)
        {
            this.cliente = cliente;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.cell_list_cliente_appunamenti, null);
            }

            var partyIcon = view.FindViewById<ImageView>(Resource.Id.partyIconImage);
            var partyTitle = view.FindViewById<TextView>(Resource.Id.partyTitleText);
            var partyDate = view.FindViewById<TextView>(Resource.Id.partyDateText);
            var partyAddress = view.FindViewById<TextView>(Resource.Id.partyAddressText);
            var rowstateIcon = view.FindViewById<ImageView>(Resource.Id.rowstate_icon_1);

            partyIcon.SetImageDrawable(context.Resources.GetDrawable(Resource.Drawable.ic_party_icon, context.Theme));
            rowstateIcon.Visibility = ViewStates.Gone;

            var item = items[position];
            partyTitle.Visibility = ViewStates.Visible;
            partyTitle.Text = item.ClienteId == cliente.Id ? "Padrona di casa" : item.PadronaDiCasa;
            // A party without a start shows only the label.
            partyDate.Text = context.GetString(Resource.String.party) + " " + item.DataOraInizio?.ToString("dd/MM/yyyy HH:mm");
            partyAddress.Text = item.Luogo;

            return view;
        }
    }
}
