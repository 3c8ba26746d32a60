/*
 * Lists records in a searchable ListView that loads them in batches. OnCreate builds the adapter
 * over the view model's Individuazioni collection and hooks up search text, the clear icon, item
 * clicks and the view model's OnUIUpdate event. It then fetches the first batch and asks the view
 * model for the count of records that can be loaded. On each update the list is redrawn on the UI
 * thread and an empty-state panel is toggled by the collection count. Clicking a real item opens
 * its detail, and clicking past the last one fetches more.
 */
using Android.App;
using Android.OS;
using Android.Util;
using Android.Widget;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.ListAdapter;
using System;

namespace EldaTia.App.Droid.Activities
{

    [Activity(Label = "IndividuazioniActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)] // Lock in portrait mode
    public class IndividuazioniActivity : BasePageActivity<IndividuazioniViewModel>
    {
        ListView listView;
        EditText inputSearch;
        ImageView imageViewDelete;

        protected override void OnCreate(Bundle bundle)
        {
            this.SetTheme(Resource.Style.VociQuestionnaire_Theme);
            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.indi_list_screen, frameLayout);

            titleToolbar.Text = GetString(Resource.String.indi_title_Toolbar);
            titleToolbar.TextSize = 18;

            listView = FindViewById<ListView>(Resource.Id.listView);
            // The adapter receives the view model's collection, and RefreshList hands it the
            // collection again after each fetch.
            listView.Adapter = new IndividuazioniAdapter(this, ViewModel.Individuazioni);

            inputSearch = FindViewById<EditText>(Resource.Id.inputSearch);
            inputSearch.TextChanged += InputSearch_TextChanged;

            imageViewDelete = FindViewById<ImageView>(Resource.Id.imgViewDelete);
            imageViewDelete.Click += DeleteSearch_Click;

            listView.ItemClick += OnListItemClick;
            ViewModel.OnUIUpdate += ViewModel_OnUIUpdate;


            LoadIndividuazioni();
            // This runs after the first fetch has been requested and the list drawn.
            ViewModel.CountMaxIndividuazioniToLoad.Execute();
        }


        void ViewModel_OnUIUpdate()
        {
            // Work is marshalled onto the UI thread so the handler still works if the event is
            // raised from a background thread.
            RunOnUiThread(() =>
            {
                (listView.Adapter as IndividuazioniAdapter).NotifyDataSetChanged();

                // The scroll hint text is reset on every update, not only the first.
                var txtView = FindViewById<TextView>(Resource.Id.txtView_scrollable);
                txtView.Text = GetString(Resource.String.indi_text_scrollable);

                // An empty collection shows the no-records panel; any item hides it.
                if (ViewModel.Individuazioni.Count == 0)
                {
                    var emptyListLayout = FindViewById<RelativeLayout>(Resource.Id.noIndividuazioniDialogLay);
                    emptyListLayout.Visibility = Android.Views.ViewStates.Visible;
                }
                else
                {
                    var emptyListLayout = FindViewById<RelativeLayout>(Resource.Id.noIndividuazioniDialogLay);
                    emptyListLayout.Visibility = Android.Views.ViewStates.Gone;

                }
            });
           
        }

        public void LoadIndividuazioni()
        {
            // The sequence is fetch, refresh the adapter, then call the update handler directly,
            // so the list and the empty panel are redrawn without waiting for OnUIUpdate.
            ViewModel.FetchIndividuazioni.Execute();
            
            (listView.Adapter as IndividuazioniAdapter).RefreshList(ViewModel.Individuazioni);

            ViewModel_OnUIUpdate();
        }

        protected override void OnResume()
        {
            base.OnResume();
            RunOnUiThread(() => ViewModel.CheckConnectivity.Execute());
        }

        void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            int position = e.Position;
            var adapter = listView.Adapter as IndividuazioniAdapter;
            // Positions 0 to items_search.Count-1 map to filtered items, and any higher position
            // counts as the trailing row that loads the next batch. With 20 filtered items,
            // position 20 triggers LoadIndividuazioni.
            if (position <= adapter.items_search.Count - 1)
            {
                Individuazioni indi = adapter[position];
                ViewModel.ShowDettaglioIndividuazione.Execute(indi);
            }
            else //Last item showed
            {
                LoadIndividuazioni();
            }
        }

        void DeleteSearch_Click(object sender, EventArgs e)
        {
            // Clearing the text raises TextChanged, which resets the search and hides this icon.
            inputSearch.Text = "";
            hideSoftKeyboard();
        }

        void InputSearch_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            var adapter = (listView.Adapter as IndividuazioniAdapter);
            var search = e.Text;
            // The query is lower-cased before filtering; a null text passes null to Search.
            adapter.Search(search?.ToString().ToLower());
            // The clear icon is shown only while the adapter reports an active search.
            if (adapter.isSearching)
            {
                showView(imageViewDelete);
            }
            else
            {
                hideView(imageViewDelete);
            }

        }

    }
}
