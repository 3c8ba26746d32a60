/*
 * Lists the distance entries of the record passed in the view model's parameters, with the
 * record's name as the toolbar title. Tapping a row toggles that entry's isSelected flag, and the
 * toolbar's save action runs the view model's Assegna command.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "IndiDetailDistanceActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class IndiDetailDistanceActivity : BasePageActivity<IndiAssegnaViewModel>
    {
        ListView list_ag;
        IndiDetailDistancesAdapter distanceAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is applied before base.OnCreate so that it affects the views created
            // afterwards.
            SetTheme(Resource.Style.CustomActionBarActivityTheme);

            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.IndiDetailDistance, frameLayout);

            toolbar.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.white)));
            toolbar.InflateMenu(Resource.Menu.save_menu);
            // Only the save item triggers Assegna; any other menu item is ignored.
            toolbar.MenuItemClick += (sender, e) =>
            {
                if (e.Item.ItemId == Resource.Id.action_save)
                    ViewModel.Assegna.Execute();
            };

            DefineUI();
        }

        protected override void OnResume()
        {
            base.OnResume();

            RunOnUiThread(() => ViewModel.CheckConnectivity.Execute());
        }

        void DefineUI()
        {
            titleToolbar.Text = ViewModel.Parameters.Individuazione.DisplayName;
            titleToolbar.TextSize = 18;

            list_ag = FindViewById<ListView>(Resource.Id.list_ag);
            // The adapter works on the record's own Distances list, so toggling a row changes
            // those distance objects directly.
            distanceAdapter = new IndiDetailDistancesAdapter(this, ViewModel.Parameters.Individuazione.Distances);
            list_ag.Adapter = distanceAdapter;
            list_ag.ItemClick += OnListItemClick;
        }

        void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Toggles the tapped entry's flag, then NotifyDataSetChanged redraws the rows so the
            // new selection shows.
            var adapter = (sender as ListView).Adapter as IndiDetailDistancesAdapter;

            var distance = adapter[e.Position];

            distance.isSelected = !distance.isSelected;

            adapter.NotifyDataSetChanged();
        }
    }
}
