/*
 * Shows the view model's participant list in a ListView under a titled toolbar. OnCreate sets the
 * layout and title once. A new adapter over PartecipantsList is built on every OnResume, so the
 * list matches the view model's current data each time the screen returns.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core.ViewModels;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = nameof(PartecipantsActivity))]
    public class PartecipantsActivity : BasePageActivity<PartecipantsListViewModel>
    {
        ListView listView;
        PartecipantsAdapter adapterList;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.partecipants_list_layout, this.frameLayout);
            this.listView = FindViewById<ListView>(Resource.Id.partecipantsListView);

            titleToolbar.Text = GetText(Resource.String.partecipants_list_title);
        }
        protected override void OnResume()
        {
            base.OnResume();
            adapterList = new PartecipantsAdapter(this, this.ViewModel.PartecipantsList);
            this.listView.Adapter = adapterList;
        }
    }
}
