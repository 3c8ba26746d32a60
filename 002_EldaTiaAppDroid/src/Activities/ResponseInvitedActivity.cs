/*
 * Shows the view model's agent items in a list view through a ResponseAdapter. The list is
 * refreshed from the view model on every resume, and a row tap passes the matching item to
 * HandleItemSelected.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Controls;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "ResponseInvitedActivity")]
    public class ResponseInvitedActivity : BasePageActivity<ResponseInvitedViewModel>
    {
        ListView listView;
        ResponseAdapter adapterList;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.activity_response_invited, frameLayout);


            titleToolbar.Text = GetText(Resource.String.actionResponseInvited_contactForm_title);

            listView = FindViewById<ListView>(Resource.Id.list_generic);

            // The adapter starts with the current items, and ReloadTable later swaps in whatever
            // list the view model then holds.
            adapterList = new ResponseAdapter(this, ViewModel.AgentsItems);
            listView.Adapter = adapterList;

            listView.ItemClick += (sender, e) =>
            {
                // e.Position indexes the adapter's current items, so it matches the row the user
                // tapped.
                HandleItemSelected(adapterList[e.Position]);
            };
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reloading on every resume shows items that changed while the screen was in the
            // background.
            ReloadTable();
        }

        void HandleItemSelected(RecoverAgenteModel item)
        {
        }

        protected override void ReloadTable()
        {
            adapterList.items = ViewModel.AgentsItems;
            // Needed after replacing the items so the list view redraws its rows.
            adapterList.NotifyDataSetChanged();
        }
    }
}
