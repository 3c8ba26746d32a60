/*
 * Builds the six tabs of the client detail pager from a ClienteDetailViewModel: info, notes,
 * appointments, parties, purchased items and relations. InstantiateItem inflates the layout for a
 * position, calls the matching bind method to connect lists, adapters and click handlers to the
 * view model's collections, and adds the view to the container. The view itself is the page key,
 * which IsViewFromObject and DestroyItem depend on. Because GetItemPosition returns PositionNone,
 * each NotifyDataSetChanged rebuilds every page and reruns the bind methods against the current
 * view model data. Taps and long presses are passed on to the view model's navigation and removal
 * methods.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Java.Lang;
using EldaTia.App.Core;
using EldaTia.App.Core.Collections;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Views;

using static Android.Views.ViewGroup;

namespace EldaTia.App.Droid.Adapter
{
    public class ClienteDetailPagerAdapter : PagerAdapter
    {
        private ClienteDetailViewModel ViewModel { get; set; }
        private LayoutInflater layoutInflater = null;
        private Android.App.Activity context;
        /// <summary>
        /// Used to tint the info tab icons and to convert dp sizes for tag chips.
        /// </summary>
        private JustScreen screen;

        public ClienteDetailPagerAdapter(Android.App.Activity context, ClienteDetailViewModel viewModel)
        {
            this.ViewModel = viewModel;
            this.context = context;
            layoutInflater = LayoutInflater.From(context);
            screen = new JustScreen(context);


        }

        /// <summary>
        /// Every page is treated as stale (PositionNone), so NotifyDataSetChanged rebuilds all
        /// tabs from the view model instead of reusing old views.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionNone;
        }

        public override int Count
        {
            get
            {
                // Fixed at six to match the cases in GetPageTitleFormatted and InstantiateItem. A
                // larger count would reach AddView with a null itemView for the extra positions.
                return 6;
            }
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {

            switch (position)
            {
                case 0:
                    return new Java.Lang.String(context.GetString(Resource.String.clienti_detail_tabtitle_info));
                case 1:
                    return new Java.Lang.String(context.GetString(Resource.String.clienti_detail_tabtitle_note));
                case 2:
                    return new Java.Lang.String(context.GetString(Resource.String.clienti_detail_tabtitle_appuntamenti));
                case 3:
                    return new Java.Lang.String(context.GetString(Resource.String.clienti_detail_tabtitle_party));
                case 4:
                    return new Java.Lang.String(context.GetString(Resource.String.clienti_detail_tabtitle_items));
                case 5:
                    return new Java.Lang.String(context.GetString(Resource.String.clienti_detail_tabtitle_relazioni));
            }
            // Positions outside 0 to 5 get no title.
            return null;
        }


        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // The object is the page View returned by InstantiateItem, so it can be removed
            // directly.
            container.RemoveView((View)@object);
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // An identity check is enough because InstantiateItem returns the inflated view itself
            // as the page key.
            return view == @object;
        }


        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            View itemView = null;


            switch (position)
            {
                case 0:
                    // attachToRoot is false so layout params come from the container while the
                    // view is still added explicitly below.
                    itemView = layoutInflater.Inflate(Resource.Layout.fregment_cliente_detail_info, container, false);
                    bindInfoTab(itemView);
                    break;

                case 1:
                    itemView = layoutInflater.Inflate(Resource.Layout.fregment_cliente_detail_note, container, false);
                    bindNotesTab(itemView);
                    break;
                case 2:
                    itemView = layoutInflater.Inflate(Resource.Layout.fregment_cliente_detail_appuntamenti, container, false);
                    bindAppointmentTab(itemView);
                    break;
                case 3:
                    itemView = layoutInflater.Inflate(Resource.Layout.fregment_cliente_detail_party_ordini, container, false);
                    bindPartyOrdiniTab(itemView);
                    break;
                case 4:
                    itemView = layoutInflater.Inflate(Resource.Layout.fregment_cliente_detail_items, container, false);
                    bindItemsTab(itemView);
                    break;
                case 5:
                   itemView = layoutInflater.Inflate(Resource.Layout.fregment_cliente_detail_relations, container, false);
                    bindRelationsTab(itemView);
                    break;

            }


            // The pager expects InstantiateItem to attach the page to the container itself before
            // returning it.
            container.AddView(itemView);

            return itemView;
        }

        /// <summary>
        /// Holds the list of the most recently bound items tab. The click handler and
        /// LoadCustomerPurchasedItems read its adapter through this field.
        /// </summary>
        ListView clientItemsList;

        private void bindItemsTab(View itemView)
        {

            clientItemsList = itemView.FindViewById<ListView>(Resource.Id.clienteItemList);
            clientItemsList.EmptyView = itemView.FindViewById<TextView>(Resource.Id.emptyMessageClienteItem);

            // Removing before adding keeps this handler subscribed only once on the list.
            clientItemsList.ItemClick -= ClientItemsList_ItemClick;
            clientItemsList.ItemClick += ClientItemsList_ItemClick;

            var adapter = new ClientItemsAdapter(context, ViewModel.ClientProductsPartiesList);
            clientItemsList.Adapter = adapter;

            // Initialize is called after the adapter is attached and gets the client Id as a
            // string, the same key FetchList later uses.
            adapter.Initialize(ViewModel.ClienteItem.Id.ToString());
        }

        private void ClientItemsList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var index = e.Position;
            var adapter = clientItemsList.Adapter as ClientItemsAdapter;
            // Tapping the last row acts as a load-more trigger while the view model reports
            // remaining items. With 10 loaded rows, a tap at position 9 fetches more and a tap at
            // 8 does nothing here.
            if (index == (adapter.items.Count - 1) && ViewModel.ClientProductsPartiesList.RemainingVisibileItemsCount != 0)
            {
                LoadCustomerPurchasedItems();
            }
        }

        void LoadCustomerPurchasedItems()
        {
            var adapter = clientItemsList.Adapter as ClientItemsAdapter;
            // Fetches further items for the same client through the adapter currently attached to
            // clientItemsList.
            adapter.FetchList(ViewModel.ClienteItem.Id.ToString());
        }

        public void bindInfoTab(View itemView)
        {
            var propTelefono = itemView.FindViewById<TextView>(Resource.Id.proprietarioTelefonoText);
            var propTelefono2 = itemView.FindViewById<TextView>(Resource.Id.proprietarioTelefono2Text);
            var propEmail = itemView.FindViewById<TextView>(Resource.Id.proprietarioEmailText);
            var propNascitaText = itemView.FindViewById<TextView>(Resource.Id.proprietarioNascitaText);
            var propIndirizzo = itemView.FindViewById<TextView>(Resource.Id.proprietarioIndirizioText);
            var tagContainer = itemView.FindViewById<LinearLayout>(Resource.Id.recipientTagListItemLinearLayout);

            var phoneImage1 = itemView.FindViewById<ImageView>(Resource.Id.proprietarioPhoneImage);
            // All five info icons are tinted with the same gray colour resource through
            // JustScreen.
            screen.SetIconColor(phoneImage1, Resource.Color.grayColor);

            var phoneImage2 = itemView.FindViewById<ImageView>(Resource.Id.proprietarioPhone2Image);
            screen.SetIconColor(phoneImage2, Resource.Color.grayColor);


            var mailImage = itemView.FindViewById<ImageView>(Resource.Id.proprietarioMailImage);
            screen.SetIconColor(mailImage, Resource.Color.grayColor);

            var birthImage = itemView.FindViewById<ImageView>(Resource.Id.proprietarioBirthdayImage);
            screen.SetIconColor(birthImage, Resource.Color.grayColor);


            var homeImage = itemView.FindViewById<ImageView>(Resource.Id.imageHome);
            screen.SetIconColor(homeImage, Resource.Color.grayColor);


            // If either number is missing, one line is shown, filled by Utilities.preferredNumber,
            // and the second line is hidden. When both are present, Cellulare goes on the first
            // line and Telefono on the second.
            if (string.IsNullOrEmpty(ViewModel.ClienteItem.Cellulare) || string.IsNullOrEmpty(ViewModel.ClienteItem.Telefono))
            {
                propTelefono.Text = Utilities.preferredNumber(ViewModel.ClienteItem.Cellulare, ViewModel.ClienteItem.Telefono);
                propTelefono2.Visibility= ViewStates.Gone;
            }
            else
            {
                propTelefono.Text = ViewModel.ClienteItem.Cellulare;
                propTelefono2.Text = ViewModel.ClienteItem.Telefono;
            }


            propEmail.Text = ViewModel.ClienteItem.Email;


            // The separator is set only when a full birth date was printed. The age suffix is
            // therefore joined with " - " after a date and appended with no separator otherwise.
            var bdayText = "";
            if (ViewModel.ClienteItem.DataNascita != null)
            {
                propNascitaText.Text = ViewModel.ClienteItem.DataNascita.Value.ToString("dd/MM/yyyy");
                bdayText = " - ";
            }

            if (ViewModel.ClienteItem.AnnoNascitaPresunto != null)
                propNascitaText.Text += bdayText + (DateTime.Now.Year - ViewModel.ClienteItem.AnnoNascitaPresunto) + " anni";

            // The address spans two lines: the street, then postal code, city and province
            // separated by spaces.
            propIndirizzo.Text = ViewModel.ClienteItem.Indirizzo + "\n" + ViewModel.ClienteItem.Cap + " " + ViewModel.ClienteItem.Citta + " " + ViewModel.ClienteItem.Provincia;
            
            
            // Activity.RunOnUiThread runs this work at once on the UI thread or posts it there
            // from any other thread.
            context.RunOnUiThread(() => {
                

                foreach (var item in ViewModel.TagsList)
                {
                    // Each tag becomes a new chip appended after any existing children of
                    // tagContainer.
                    tagContainer.AddView(addChip(item.Tag));
                }
                tagContainer.Invalidate();

                // The empty-tag message is shown only when the view model has no tags.
                if (ViewModel.TagsList.Count == 0) {
                    itemView.FindViewById<TextView>(Resource.Id.emptyTagMessageTextView).Visibility = ViewStates.Visible;
                }
                else {
                    itemView.FindViewById<TextView>(Resource.Id.emptyTagMessageTextView).Visibility = ViewStates.Gone;
                }

            });

        }


        public void bindPartyOrdiniTab(View itemView)
        {

            var partyList = itemView.FindViewById<ListView>(Resource.Id.partiesClientList);
            partyList.EmptyView = itemView.FindViewById<TextView>(Resource.Id.emptyMessagePartyText);

            partyList.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs e) =>
            {
                // The entry at the tapped position is cast to Party before navigating to its
                // detail.
                ViewModel.GoToPartyDetail( (Party)ViewModel.PartyPartecipatiList[e.Position]);
            };

            // The party adapter also receives the current client item along with the party list.
            var adapter = new ClienteDetailPartyAdapter(context, ViewModel.PartyPartecipatiList, this.ViewModel.ClienteItem);
            partyList.Adapter = adapter;

        }


        void bindAppointmentTab(View itemView)
        {

            var appointmentList = itemView.FindViewById<ListView>(Resource.Id.appuntamentiListView);
            var emptyMessage = itemView.FindViewById<TextView>(Resource.Id.emptyMessageTextView);
            appointmentList.EmptyView = emptyMessage;

            // The empty text comes from a string resource, and the view was registered as the
            // list's EmptyView just above.
            emptyMessage.Text = context.GetString(Resource.String.label_title_appuntamento_clienti_empty);

            appointmentList.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs e) =>
            {
                // Navigates with the entry at the tapped position of AppuntamentiList, the same
                // list the adapter renders.
                ViewModel.GoToAppuntamentoDetail(ViewModel.AppuntamentiList[e.Position]);
            };

            var adapter = new ClienteDetailAppuntamentoAdapter(context, ViewModel.AppuntamentiList);
            appointmentList.Adapter = adapter;
        }

        public void bindRelationsTab(View itemView)
        {
            var relazioniList = itemView.FindViewById<Views.SwipeMenuListview.SwipeMenuListView>(Resource.Id.relazioniList);
            var emptyView = itemView.FindViewById<TextView>(Resource.Id.emptyMessageRelationTextView);

            var adapter = new ClienteRelationsAdapter(context, ViewModel.RelazioniList);
            relazioniList.Adapter = adapter;

            relazioniList.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs e) =>
            {
                // Opens the related client's detail page using the ClienteRelazioneId of the
                // adapter item at the tapped position.
                ViewModel.GoToClienteDetailPage(adapter.items[e.Position].ClienteRelazioneId);
            };

            relazioniList.ItemLongClick += (object sender, Android.Widget.AdapterView.ItemLongClickEventArgs e) =>
            {
                // A long press asks for confirmation through the view model's OnDefaultMessage,
                // passing title, message, delete and cancel labels. The lambda passed in removes
                // the relation at the pressed position, and null fills the last argument.
                ViewModel.OnDefaultMessage.Invoke(context.GetString(Resource.String.alert_title_error_removeItem),
                 context.GetString(Resource.String.alert_message_add_remove_cliente_relationship),
                 context.GetString(Resource.String.alert_btn_delete_remove),
                 context.GetText(Resource.String.alert_btn_cancel),
                 () =>
                 {
                     ViewModel.HandleRemoveRelazione(adapter.items[e.Position].ClienteRelazioneId);
                 }, null);
            };

            // The empty message is toggled by hand from the count at bind time, since no EmptyView
            // is assigned to this list.
            if (ViewModel.RelazioniList.Count == 0)
            {
                emptyView.Visibility = ViewStates.Visible;
            }
            else
            {
                emptyView.Visibility = ViewStates.Gone;
            }

        }

        public void bindNotesTab(View itemView)
        {
            var noteList = itemView.FindViewById<Views.SwipeMenuListview.SwipeMenuListView>(Resource.Id.clienteNoteList);
            var emptyMessage = itemView.FindViewById<TextView>(Resource.Id.emptyMessageClienteNoteTextView);
            var adapter = new ClienteNoteAdapter(context, ViewModel.NotesList);
            noteList.Adapter = adapter;

            noteList.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs e) =>
            {
                // Opens editing for the note at the tapped position in NotesList.
                ViewModel.goToEditClienteNote(ViewModel.NotesList[e.Position]);
            };

            noteList.ItemLongClick += (object sender, Android.Widget.AdapterView.ItemLongClickEventArgs e) =>
            {
                ViewModel.OnDefaultMessage.Invoke(context.GetString(Resource.String.alert_title_error_removeItem),
                   context.GetString(Resource.String.alert_message_add_remove_cliente_note),
                   context.GetString(Resource.String.alert_btn_delete_remove),
                   context.GetText(Resource.String.alert_btn_cancel),
                   () =>
                   {
                       // Removal is keyed by the Id of the adapter item at the pressed position.
                       ViewModel.HandleRemoveNota(adapter.items[e.Position].Id);
                   }, null);
            };
            // As with relations, the empty message visibility reflects the note count only at bind
            // time.
            if (ViewModel.NotesList.Count == 0)
            {
                emptyMessage.Visibility = ViewStates.Visible;
            }
            else
            {
                emptyMessage.Visibility = ViewStates.Gone;
            }
        }

        private View addChip(string text)
        {
            var chip = new TextView(context);
            // The chip is 30dp tall with 10dp horizontal padding, both converted to pixels for
            // this screen.
            chip.SetHeight(screen.Dp2Px(30));
            chip.SetPadding(screen.Dp2Px(10), 0, screen.Dp2Px(10), 0);
            chip.Gravity = GravityFlags.CenterVertical;
            chip.SetBackgroundResource(Resource.Drawable.round_background_chip_gray);
            chip.Text = text;

            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            // use this for setMargins(leftDp, topDp, rightDp, bottomDP);
            layoutParams.SetMargins(0, 0, 20, 0);

            chip.LayoutParameters = layoutParams;

            return chip;
        }
    }
}
