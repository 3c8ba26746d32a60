/*
 * Binds client rows for a chooser list in one of two modes: plain Cliente items given to the
 * constructor, or AdvancedSearchClienteModel results supplied later through
 * reloadWithAdvancedSearch. The advancedEnabled flag decides which list Count reads and which
 * branch GetView fills. The flag and the list are therefore set together before
 * NotifyDataSetChanged asks the list view to redraw. Both branches use the same cell layout and
 * build coloured initials and a city line the same way. They differ in the row-state icon, the
 * distance label, the last-contact line and the star icon.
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
using static Android.Content.Res.Resources;

namespace EldaTia.App.Droid.Adapter
{

    public class ChooseClienteAdapter : BaseCellAdapter<Cliente>
    {
        private IModelsUtilities modelsUtilities;
        private List<AdvancedSearchClienteModel> advancedList;
        /// <summary>
        /// Public, so callers can read or reset the mode. While it is true, Count and GetView read
        /// advancedList, which must then be non-null.
        /// </summary>
        public bool advancedEnabled = false;

        /// <summary>
        /// A non-empty value shows the action text view on every row and, in plain mode, stops the
        /// Created row-state icon from being shown.
        /// </summary>
        private string actionText = "";

        public ChooseClienteAdapter(Activity context, IList<Cliente> items, IModelsUtilities modelsUtilities, string actionText)
            : base(context, items) {
            this.modelsUtilities = modelsUtilities;
            this.actionText = actionText;
        }


        /// <summary>
        /// Stores the caller's list reference as is and switches to advanced mode. Later changes to
        /// that list appear on the next redraw.
        /// </summary>
        public void reloadWithAdvancedSearch(List<AdvancedSearchClienteModel> list) {
            this.advancedEnabled = true;
            this.advancedList = list;
            this.NotifyDataSetChanged();

        }


        /// <summary>
        /// Reports the size of whichever list the current mode renders, so the positions passed to
        /// GetView index that same list.
        /// </summary>
        public override int Count {
            get {
                if (advancedEnabled) {
                   return  advancedList.Count();
                }
                return items.Count();
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Recycled rows are reused as they are, so each view below is set on every bind rather
            // than left to layout defaults.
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
            var rowstateIcon_1 = view.FindViewById<ImageView>(Resource.Id.rowstate_icon_1);
            var starIcon = view.FindViewById<ImageView>(Resource.Id.imageImportant);
            if (string.IsNullOrEmpty(actionText))
            {
                clienteActionText.Visibility = ViewStates.Gone;
            }
            else
            {
                clienteActionText.Visibility = ViewStates.Visible;
            }

            // The plain row-state icon and the checkbox are hidden on every row; this chooser uses
            // rowstate_icon_1 for row state.
            rowstateIcon.Visibility = ViewStates.Gone;
            selectedCheckbox.Visibility = ViewStates.Gone;

            if (!advancedEnabled)
            {
                var item = items[position];

                if (string.IsNullOrEmpty(actionText)) {
                    // Only rows whose RowState is Created show the secondary state icon, and only
                    // when no action text is configured.
                    if (item.RowState == RowStateEnum.Created){
                        rowstateIcon_1.Visibility = ViewStates.Visible;
                   
                    }else{

                        rowstateIcon_1.Visibility = ViewStates.Gone;
                    }

                }


                string initials = StringHelper.GetClienteInitials(item.Nome, item.Cognome);
                clienteIconText.Text = initials;
                // Tinting the initials background through ViewCompat is done only on API 21 and
                // later; older devices keep the drawable's own colour.
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
                {
                    ViewCompat.SetBackgroundTintList(clienteIconText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(initials)));
                }

                clienteName.Text = $"{item.Nome} {item.Cognome}";
                var indirizzoText = item.Citta;
                // The province is appended in parentheses: Citta "Town" with Provincia "TT" gives
                // "Town (TT)". An empty province leaves the city text unchanged.
                if (!String.IsNullOrEmpty(item.Provincia))
                {
                    indirizzoText += $" ({item.Provincia})";
                }

                clienteCitta.Text = indirizzoText;

                // The label is cleared and hidden first so that a recycled row never keeps the
                // previous client's tag.
                clienteLable.Text = "";
                clienteLable.Visibility = ViewStates.Gone;
                if (item.IsNearlest){
                    clienteLable.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(new global::Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.lightblue))));
                    clienteLable.Text = context.GetString(Resource.String.clienti_list_nearlyType);
                    clienteLable.Visibility = ViewStates.Visible;
               
                }

                // This check runs after IsNearlest, so a client flagged both ways ends up with the
                // red farthest label.
                if (item.IsFarthest){
                    clienteLable.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(new global::Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.redColor))));
                    clienteLable.Text = context.GetString(Resource.String.clienti_list_farthestType);
                    clienteLable.Visibility = ViewStates.Visible;
                }


                starIcon.Visibility = ViewStates.Gone;
            }
            else
            {

                // Advanced results use Comune in place of Citta and always hide the secondary
                // row-state icon.
                var item = advancedList[position];
                rowstateIcon_1.Visibility = ViewStates.Gone;
                string initials = StringHelper.GetClienteInitials(item.Nome, item.Cognome);

                clienteIconText.Text = initials;
                if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Lollipop)
                {
                    ViewCompat.SetBackgroundTintList(clienteIconText, global::Android.Content.Res.ColorStateList.ValueOf(ColorHelper.GetColorForText(initials)));
                }

                clienteName.Text = $"{item.Nome} {item.Cognome}";
                var indirizzoText = item.Comune;
                if (!String.IsNullOrEmpty(item.Provincia))
                {
                    indirizzoText += $" ({item.Provincia})";
                }

                // When a city line exists, the last-contact text goes two lines below it. If
                // indirizzoText is still null, the check drops the blank lines, so the label
                // starts the cell.
                if (item.DataUltimoContatto != null) {
                    indirizzoText += $"{(indirizzoText != null ?  "\n\n" : "")}{context.GetString(Resource.String.cliente_list_ultimo_contatto_cell)} {item.DataUltimoContatto.Value}";
                }
                clienteCitta.Text = indirizzoText;

                clienteLable.Text = "";
                clienteLable.Visibility = ViewStates.Gone;  

                // In advanced mode the star is the only extra indicator, and it follows IsPDC.
                starIcon.Visibility = item.IsPDC ? ViewStates.Visible : ViewStates.Gone;
            }


            return view;
        }
    }
}
