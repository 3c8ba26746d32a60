/*
 * Handles taps on a note list's swipe menu. The action at index 0 removes the note at the swiped
 * position through the view model, using the Id read from the adapter's items. Other indexes do
 * nothing, and every call returns false.
 */
using Android.Content;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Views.SwipeMenuListview;

namespace EldaTia.App.Droid.Adapter
{
    public class NoteListMenuItemClick : IOnMenuItemClickListener {
        private Context context;
        private ClienteNoteAdapter adapter;
        private ClienteDetailViewModel viewModel;

        public NoteListMenuItemClick(Context context, ClienteNoteAdapter adapter, ClienteDetailViewModel viewModel)
        {

            this.context = context;
            this.adapter = adapter;
            this.viewModel = viewModel;
        }

        public bool OnMenuItemClick(int position, SwipeMenu menu, int index)
        {

            if (index == 0)
            {
                // Position indexes the adapter's current items, so that list must still match the
                // rows on screen.
                var currentItem = adapter.items[position];
                viewModel.HandleRemoveNota(currentItem.Id);
            }
  

            return false;
        }
    }
}
