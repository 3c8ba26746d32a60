/*
 * Fills appointment rows on the client detail screen from AppuntamentoItem entries, showing a
 * calendar icon, a labelled start date, the title and a marker for rows whose state is Created.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Droid.Adapter
{
    public class ClienteDetailAppuntamentoAdapter : BaseCellAdapter<AppuntamentoItem>
    {
        /// <summary>
        /// Kept alongside the base class context so the adapter can reach LayoutInflater, Resources
        /// and Theme.
        /// </summary>
        private Activity contextActivity;
        public ClienteDetailAppuntamentoAdapter(Activity context, List<AppuntamentoItem> items)
            : base(context, items)
        {
            contextActivity = context;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = contextActivity.LayoutInflater.Inflate(Resource.Layout.cell_list_cliente_appunamenti, null);
            }

            var appDate = view.FindViewById<TextView>(Resource.Id.partyDateText);
            var appTitle = view.FindViewById<TextView>(Resource.Id.partyAddressText);
            var appIcon = view.FindViewById<ImageView>(Resource.Id.partyIconImage);
            var rowstateIcon = view.FindViewById<ImageView>(Resource.Id.rowstate_icon_1);
            // The icon is set on every bind, so cells inflated from this layout always show the
            // calendar drawable.
            appIcon.SetImageDrawable(contextActivity.Resources.GetDrawable(Resource.Drawable.ic_calendario, contextActivity.Theme));
            var partyTitleText = view.FindViewById<TextView>(Resource.Id.partyTitleText);

            // The shared cell's title text view is hidden for appointments; the title goes into
            // the address text view.
            partyTitleText.Visibility = ViewStates.Gone;
            var item = items[position];
            // The start date follows a localized label in day/month/year form. A null
            // DataOraInizio makes the null-conditional return null, which concatenation treats as
            // empty, leaving just the label and a space.
            appDate.Text = context.GetText(Resource.String.label_title_appuntamento_cliente) + " " +  item.DataOraInizio?.ToString("dd/MM/yyyy");
            appTitle.Text = item.Titolo;

            // Reset before the check so that a recycled cell from a Created row does not keep its
            // icon.
            rowstateIcon.Visibility = ViewStates.Gone;

            if (item.RowState == RowStateEnum.Created)
            {
                rowstateIcon.Visibility = ViewStates.Visible;
            }

            return view;
        }
    }
}
