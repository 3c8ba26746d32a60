/*
 * Generic list adapter that inflates the given cell layout for each row and lets a caller-supplied
 * callback fill it from the matching list item. The list is kept by reference, so Count and the
 * indexer reflect later changes to it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace EldaTia.App.Droid.Src.Adapter
{
    public class VQBaseAdapter<T> : BaseAdapter<T>
    {

        List<T> _menuItemList;
        Action<View, T> _bindCallback = null;
        Activity _activity;
        int _cellViewId;

        public VQBaseAdapter(List<T> menuItemList, Activity activity, int cellViewId, Action<View, T> bindCallback)
        {
            _menuItemList = menuItemList;
            _activity = activity;
            _cellViewId = cellViewId;
            _bindCallback = bindCallback;
        }
        public override T this[int position]
        {
            get { return _menuItemList[position]; }
        }
        public override int Count
        {
            get { return _menuItemList.Count; }
        }

        /// <summary>
        /// The row position is also used as the item id, so an item's id changes if items before it
        /// are inserted or removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// A new view is inflated on every call and convertView is not reused. _bindCallback must
        /// not be null.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = _activity.LayoutInflater.Inflate(_cellViewId, null);

            _bindCallback(view, _menuItemList[position]);


            return view;
        }
    }
}
