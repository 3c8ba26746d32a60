using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Surveys the user administers: title, validity and number of recipients. While a search is
    /// typed only the matching surveys are listed; OnRefreshList asks the screen to redraw after
    /// the shown list changed.
    /// </summary>
    public class SurveyAdminAdapter : BaseCellAdapter<Survey>
    {
        /// <summary>
        /// The view model's list, kept by reference so surveys it loads show on the next redraw.
        /// </summary>
        private IList<Survey> allItems;

        public event Action OnRefreshList;

        public SurveyAdminAdapter(Activity context, List<Survey> items)
            : base(context, items)
        {
            allItems = items;
        }

        /// <summary>
        /// Keeps the surveys whose title contains the text, which is expected in lower case; empty
        /// or null text lists them all.
        /// </summary>
        public void Search(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                items = allItems;
            }
            else
            {
                items = allItems.Where(x => x.Title != null && x.Title.ToLower().Contains(text)).ToList();
            }
            OnRefreshList?.Invoke();
        }

        /// <summary>
        /// Drops the search and lists every survey again.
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
                view = context.LayoutInflater.Inflate(Resource.Layout.item_survey_admin, null);
            }

            var titleText = view.FindViewById<TextView>(Resource.Id.surveyTitleText);
            var datesText = view.FindViewById<TextView>(Resource.Id.surveyDatesText);
            var destinationsText = view.FindViewById<TextView>(Resource.Id.surveyDestinationsText);

            var item = items[position];
            titleText.Text = item.Title;
            datesText.Text = $"{item.FromDate:dd/MM/yyyy} - {item.ToDate:dd/MM/yyyy}";
            destinationsText.Text = $"Destinatari: {item.NrDestinations}";

            return view;
        }
    }
}
