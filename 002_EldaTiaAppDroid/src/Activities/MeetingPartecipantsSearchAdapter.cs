using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Suggestions of the meeting's participant box: every consultant the user can invite, by
    /// name and code. The box writes the chosen consultant's name in the field.
    /// </summary>
    public class MeetingPartecipantsSearchAdapter : BaseAdapter<Incaricate>
    {
        private Activity context;

        /// <summary>
        /// The consultants as last given to UpdateItems, in their order.
        /// </summary>
        public List<Incaricate> OriginalItems { get; private set; } = new List<Incaricate>();

        public MeetingPartecipantsSearchAdapter(Activity context)
        {
            this.context = context;
        }

        /// <summary>
        /// Shows the given consultants; a null list shows none.
        /// </summary>
        public void UpdateItems(List<Incaricate> items)
        {
            OriginalItems = items ?? new List<Incaricate>();
            NotifyDataSetChanged();
        }

        public override Incaricate this[int position] => OriginalItems[position];
        public override int Count => OriginalItems.Count;
        public override long GetItemId(int position) => position;

        /// <summary>
        /// The text the box puts in the field for a suggestion: the consultant's name.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return new Java.Lang.String(OriginalItems[position]?.Name ?? "");
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_meeting_partecipants_search, null);
            }

            var nameText = view.FindViewById<TextView>(Resource.Id.meetingPartecipantNameText);
            var item = OriginalItems[position];
            nameText.Text = $"{item?.Name} ({item?.CodInc})";

            return view;
        }
    }
}
