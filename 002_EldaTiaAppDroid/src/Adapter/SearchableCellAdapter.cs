using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace EldaTia.App.Droid.Adapter
{
    /// <summary>
    /// A cell adapter whose list can be narrowed by a search: while a search is typed only the items that
    /// Matches keeps are listed; OnRefreshList asks the screen to redraw after the shown list changed.
    /// </summary>
    public abstract class SearchableCellAdapter<T> : BaseCellAdapter<T>
    {
        /// <summary>
        /// The view model's list, kept by reference so items it adds show on the next redraw.
        /// </summary>
        private IList<T> allItems;

        public event Action OnRefreshList;

        protected SearchableCellAdapter(Activity context, List<T> items)
            : base(context, items)
        {
            allItems = items;
        }

        /// <summary>
        /// Whether the item matches the search text, which is expected in lower case.
        /// </summary>
        protected abstract bool Matches(T item, string text);

        /// <summary>
        /// Keeps the items that match the text; empty or null text lists them all.
        /// </summary>
        public void Search(string text)
        {
            items = string.IsNullOrEmpty(text) ? allItems : allItems.Where(x => Matches(x, text)).ToList();
            OnRefreshList?.Invoke();
        }

        /// <summary>
        /// Drops the search and lists every item again.
        /// </summary>
        public void RefreshList()
        {
            items = allItems;
            OnRefreshList?.Invoke();
        }
    }
}
