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
    /// Meetings: title, day and hour, type, supervisor and state. While a search is typed only
    /// the matching meetings are listed; OnRefreshList asks the screen to redraw after the shown
    /// list changed.
    /// </summary>
    public class MeetingAdapter : BaseCellAdapter<Meeting>
    {
        /// <summary>
        /// The view model's list, kept by reference so meetings it adds show on the next redraw.
        /// </summary>
        private IList<Meeting> allItems;

        public event Action OnRefreshList;

        public MeetingAdapter(Activity context, List<Meeting> items)
            : base(context, items)
        {
            allItems = items;
        }

        /// <summary>
        /// Keeps the meetings whose title, type, supervisor or date contain the text, which is
        /// expected in lower case; empty or null text lists them all.
        /// </summary>
        public void Search(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                items = allItems;
            }
            else
            {
                items = allItems.Where(x => new[] { x.Title, x.Type, x.Supervisor, x.Date.ToString("dd/MM/yyyy") }
                    .Any(field => field != null && field.ToLower().Contains(text))).ToList();
            }
            OnRefreshList?.Invoke();
        }

        /// <summary>
        /// Drops the search and lists every meeting again.
        /// </summary>
        public void RefreshList()
        {
            items = allItems;
            OnRefreshList?.Invoke();
        }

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
            dateText.Text = $"{item.Date:dd/MM/yyyy} {item.Hour}";
            typeText.Text = item.Type;
            supervisorText.Text = item.Supervisor;
            // The state shows with the text of its Description, e.g. "In Corso".
            var statusCode = item.StatusCode;
            statusText.Text = typeof(MeetingStatus).GetField(statusCode.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? statusCode.ToString();

            return view;
        }
    }
}
