/*
 * Feeds a RecyclerView with the sub-folders given at construction. OnCreateViewHolder builds each
 * row and attaches its tap handler once, and OnBindViewHolder only sets the title. A tap raises
 * OnFolderSelected with the folder at the row's current position.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EldaTia.App.Core.Models;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// The horizontal strip of sub-folders above a folder's files; tapping one raises
    /// OnFolderSelected with it.
    /// </summary>
    public class MieiDocumentiSubFolderAdapter : RecyclerView.Adapter
    {
        private List<MieiDocumenti> folders;

        public event Action<MieiDocumenti> OnFolderSelected;

        public MieiDocumentiSubFolderAdapter(List<MieiDocumenti> folders)
        {
            this.folders = folders;
        }

        public override int ItemCount => folders.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The row is inflated against the parent without being attached to it, because
            // RecyclerView adds the row itself.
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_miei_documenti_sub_folder, parent, false);
            var holder = new FolderViewHolder(view);
            // The holder's position is read at tap time, so a rebound holder opens its current
            // folder.
            view.Click += (sender, e) =>
            {
                var position = holder.AdapterPosition;
                // AdapterPosition is -1 when the holder has no adapter position, so such taps are
                // ignored, as are positions past the end of the list.
                if (position >= 0 && position < folders.Count)
                    OnFolderSelected?.Invoke(folders[position]);
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var folderHolder = (FolderViewHolder)holder;
            folderHolder.TitleText.Text = folders[position].Titolo;
        }

        /// <summary>
        /// Looks up the title view once per row, so binding does not search the layout again.
        /// </summary>
        private class FolderViewHolder : RecyclerView.ViewHolder
        {
            public TextView TitleText { get; }

            public FolderViewHolder(View itemView) : base(itemView)
            {
                TitleText = itemView.FindViewById<TextView>(Resource.Id.subFolderTitleText);
            }
        }
    }
}
