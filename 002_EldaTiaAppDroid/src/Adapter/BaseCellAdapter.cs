using System.Collections.Generic;
using Android.App;
using Android.Widget;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// List adapter over items kept by reference: replacing items or changing the list shows after
    /// NotifyDataSetChanged. Subclasses draw the rows in GetView.
    /// </summary>
    public abstract class BaseCellAdapter<T> : BaseAdapter<T>
    {
        protected Activity context;
        public IList<T> items;

        protected BaseCellAdapter(Activity context, IList<T> items)
        {
            this.context = context;
            this.items = items;
        }

        public override T this[int position]
        {
            get { return items[position]; }
        }

        /// <summary>
        /// A null list counts as empty.
        /// </summary>
        public override int Count
        {
            get { return items?.Count ?? 0; }
        }

        /// <summary>
        /// Positions double as ids, so ids are not stable across inserts or removals.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
    }
}
