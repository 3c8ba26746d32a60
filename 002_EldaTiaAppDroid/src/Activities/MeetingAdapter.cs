/*
 * Draws meetings in a searchable list. The base adapter holds the items and filters them through
 * Matches, and GetView fills each row. The state code is turned into readable text through the
 * Description attribute on MeetingStatus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Meetings: title, day and hour, type, supervisor and state.
    /// </summary>
    public class MeetingAdapter : SearchableCellAdapter<Meeting>
    {
        public MeetingAdapter(Activity context, List<Meeting> items)
            : base(context, items)
        {
        }

        /// <summary>
        /// Keeps the meetings whose title, type, supervisor or date contain the text.
        /// </summary>
        protected override bool Matches(Meeting x, string text) =>
            new[] { x.Title, x.Type, x.Supervisor, x.Date.ToString("dd/MM/yyyy") }.Any(field => field != null && field.ToLower().Contains(text));

        /// <summary>
        /// A row is inflated only when no recycled one is given. All five fields are set again each
        /// time, so a reused row shows nothing of its former meeting.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_meeting, null);
            }

            var titleText = view.FindViewById<TextView>(Resource.Id.meetingTitleText);
            var dateText = view.FindViewById<TextView>(Resource.Id.meetingDateText);
            var typeText = view.FindViewById<TextView>(Resource.Id.meetingTypeText);
            var supervisorText = view.FindViewById<TextView>(Resource.Id.meetingSupervisorText);
            var statusText = view.FindViewById<TextView>(Resource.Id.meetingStatusText);

            var item = items[position];
            titleText.Text = item.Title;
            // Hour is shown after the date exactly as it is stored, with no formatting of its own.
            dateText.Text = $"{item.Date:dd/MM/yyyy} {item.Hour}";
            typeText.Text = item.Type;
            supervisorText.Text = item.Supervisor;
            // The state shows with the text of its Description, e.g. "In Corso".
            var statusCode = item.StatusCode;
            // The state code's text is looked up as the name of a MeetingStatus field. When there
            // is no such field, or the field has no Description, the code's own text is shown, so
            // an unknown state still shows something.
            statusText.Text = typeof(MeetingStatus).GetField(statusCode.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? statusCode.ToString();

            return view;
        }
    }
}
