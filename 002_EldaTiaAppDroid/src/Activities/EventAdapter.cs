using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// The consultant's own events: title, date and time, type and place; events that still have
    /// to be synced are marked.
    /// </summary>
    public class EventAdapter : BaseCellAdapter<EventItem>
    {
        public EventAdapter(Activity context, List<EventItem> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_event, null);
            }

            var titleText = view.FindViewById<TextView>(Resource.Id.eventTitleText);
            var dateText = view.FindViewById<TextView>(Resource.Id.eventDateText);
            var typeText = view.FindViewById<TextView>(Resource.Id.eventTypeText);
            var placeText = view.FindViewById<TextView>(Resource.Id.eventPlaceText);
            var notSyncedIcon = view.FindViewById<ImageView>(Resource.Id.eventNotSyncedIcon);

            var item = items[position];
            titleText.Text = item.TITOLO;
            dateText.Text = item.DATA.ToString("dd/MM/yyyy HH:mm");
            // DESCR_TIPO reads the event type from the database on each call.
            typeText.Text = item.DESCR_TIPO;
            placeText.Text = item.LUOGO;
            notSyncedIcon.Visibility = item.COLOR_EVENT == EventItem.ColorStates.NotSynced ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }
    }
}
