/*
 * Binds each RecoverAgenteModel in items to an item_response row showing its NOME and STATO_STR. A
 * row the list hands back for reuse is refilled instead of inflated again.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Droid.Src.Controls
{
    /// <summary>
    /// Answers to an event invitation: one row per invited consultant with the answer given.
    /// </summary>
    public class ResponseAdapter : BaseAdapter<RecoverAgenteModel>
    {
        private Activity context;
        public List<RecoverAgenteModel> items;

        /// <summary>
        /// Stores the caller's list itself, not a copy, so Count and the indexer follow any change
        /// the caller makes to it.
        /// </summary>
        public ResponseAdapter(Activity context, List<RecoverAgenteModel> items)
        {
            this.context = context;
            this.items = items;
        }

        public override RecoverAgenteModel this[int position] => items[position];
        public override int Count => items.Count;
        /// <summary>
        /// Ids are plain positions, so they do not stay with an item when the list changes.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_response, null);
            }

            var nameText = view.FindViewById<TextView>(Resource.Id.responseNameText);
            var stateText = view.FindViewById<TextView>(Resource.Id.responseStateText);

            var item = items[position];
            nameText.Text = item.NOME;
            stateText.Text = item.STATO_STR;

            return view;
        }
    }
}
