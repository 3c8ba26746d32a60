/*
 * Handles taps on a relations list's swipe menu. Index 0 removes the relation at the swiped
 * position through the view model, keyed by the ClienteRelazioneId from the adapter's items. Other
 * indexes are ignored, and every call returns false.
 */
using Android.Content;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Views.SwipeMenuListview;

namespace EldaTia.App.Droid.Adapter
{
    public class RelazioniListMenuItemClick : IOnMenuItemClickListener
    {
        private Context context;
        private ClienteRelationsAdapter adapter;
        private ClienteDetailViewModel viewModel;

        public RelazioniListMenuItemClick(Context context, ClienteRelationsAdapter adapter, ClienteDetailViewModel viewModel)
        {

            this.context = context;
            this.adapter = adapter;
            this.viewModel = viewModel;
        }

        public bool OnMenuItemClick(int position, SwipeMenu menu, int index)
        {

            if (index == 0)
            {
                // The adapter's items list must still match the rows on screen so that position
                // picks the swiped relation.
                var currentItem = adapter.items[position];
                viewModel.HandleRemoveRelazione(currentItem.ClienteRelazioneId);
            }
  
            return false;
        }
    }
}
