/*
 * Fills each list row with an invited event, reusing the recycled row when one is given and
 * inflating the layout only otherwise. Title, day and time, type and hotel come from the model's
 * ready-made text fields, so the adapter does no formatting of its own.
 */
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Events the user is invited to: title, day and time, type and hotel. The title colour tells
    /// the invitation state: black not answered or declined, green accepted, blue maybe.
    /// </summary>
    public class EventInvitedAdapter : BaseCellAdapter<InvitiAdEventoModel>
    {
        public EventInvitedAdapter(Activity context, List<InvitiAdEventoModel> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_event_invited, null);
            }

            var titleText = view.FindViewById<TextView>(Resource.Id.eventInvitedTitleText);
            var dateText = view.FindViewById<TextView>(Resource.Id.eventInvitedDateText);
            var typeText = view.FindViewById<TextView>(Resource.Id.eventInvitedTypeText);
            var hotelText = view.FindViewById<TextView>(Resource.Id.eventInvitedHotelText);

            var item = items[position];
            titleText.Text = item.TITOLO;
            dateText.Text = item.DESCR_DATA;
            typeText.Text = item.DESCR_TIPO;
            hotelText.Text = item.DESCR_HOTEL;

            // Every branch sets a colour, so a recycled row never keeps the colour of the event it
            // showed before.
            switch (item.COLOR_EVENT)
            {
                case InvitiAdEventoModel.ColorStates.GREEN:
                    // A custom RGB shade is used here rather than the stock Color.Green.
                    titleText.SetTextColor(Color.Rgb(46, 125, 50));
                    break;
                case InvitiAdEventoModel.ColorStates.BLUE:
                    titleText.SetTextColor(Color.Blue);
                    break;
                default:
                    titleText.SetTextColor(Color.Black);
                    break;
            }

            return view;
        }
    }
}
