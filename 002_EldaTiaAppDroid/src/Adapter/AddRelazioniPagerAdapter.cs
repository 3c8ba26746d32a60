using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Java.Lang;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Activities;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// Pages of the add-relations screen: page 0 searches all customers, page 1 (only when the
    /// screen is opened from a party) lists the party's participants. Both lists tick the
    /// customers already related, and a tap adds or removes the relation.
    /// </summary>
    public class AddRelazioniPagerAdapter : PagerAdapter
    {
        private AddRelationsActivity context;
        private AddRelationsViewModel viewModel;
        private LayoutInflater layoutInflater;
        private ChooseClienteRelazioniAdapter contactsAdapter;
        private ChooseClienteRelazioniAdapter partecipantiAdapter;

        public AddRelazioniPagerAdapter(AddRelationsActivity context, AddRelationsViewModel viewModel)
        {
            this.context = context;
            this.viewModel = viewModel;
            layoutInflater = LayoutInflater.From(context);
            // The adapters live as long as the pager, so reloads reach them whether or not their
            // page has been built yet.
            contactsAdapter = new ChooseClienteRelazioniAdapter(context, viewModel.ContattiList, viewModel.RelazioniList);
            partecipantiAdapter = new ChooseClienteRelazioniAdapter(context, viewModel.PartecipantiList, viewModel.RelazioniList);
        }

        public override int Count
        {
            get { return viewModel.Parameters.PartyItem != null ? 2 : 1; }
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            switch (position)
            {
                case 0:
                    return new Java.Lang.String(context.GetString(Resource.String.clienti));
                case 1:
                    return new Java.Lang.String(context.GetString(Resource.String.partecipants_list_title));
            }
            return null;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            container.RemoveView((View)@object);
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var itemView = layoutInflater.Inflate(Resource.Layout.item_add_relazioni_pager, container, false);
            var searchText = itemView.FindViewById<EditText>(Resource.Id.addRelazioniSearchText);
            var list = itemView.FindViewById<ListView>(Resource.Id.addRelazioniList);

            var adapter = position == 0 ? contactsAdapter : partecipantiAdapter;
            list.Adapter = adapter;
            list.ItemClick += (sender, e) => viewModel.HandleRelazione(adapter[e.Position]);

            if (position == 0)
            {
                // Every change runs a new search; the results come back through
                // reloadContactsAdapterList.
                searchText.TextChanged += (sender, e) => viewModel.SearchContacts(searchText.Text);
            }
            else
            {
                searchText.Visibility = ViewStates.Gone;
            }

            container.AddView(itemView);
            return itemView;
        }

        /// <summary>
        /// Shows the view model's current search results and relations. It is called after a
        /// search, which ends off the UI thread, so the list is updated on the UI thread.
        /// </summary>
        public void reloadContactsAdapterList()
        {
            context.RunOnUiThread(() =>
            {
                contactsAdapter.items = viewModel.ContattiList;
                contactsAdapter.RelazioniEnabledList = viewModel.RelazioniList;
                contactsAdapter.NotifyDataSetChanged();
            });
        }

        public void reloadPartecipantiAdapterList()
        {
            partecipantiAdapter.items = viewModel.PartecipantiList;
            partecipantiAdapter.RelazioniEnabledList = viewModel.RelazioniList;
            partecipantiAdapter.NotifyDataSetChanged();
        }
    }
}
