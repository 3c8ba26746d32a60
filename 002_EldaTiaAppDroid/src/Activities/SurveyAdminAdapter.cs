/*
 * Draws each administered survey into an item_survey_admin row and supplies the Matches rule to
 * its searchable base class. Matches lowercases only the title, so the search text is compared as
 * given, and a survey with a null title never matches.
 */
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
    /// Surveys the user administers: title, validity and number of recipients.
    /// </summary>
    public class SurveyAdminAdapter : SearchableCellAdapter<Survey>
    {
        public SurveyAdminAdapter(Activity context, List<Survey> items)
            : base(context, items)
        {
        }

        /// <summary>
        /// Keeps the surveys whose title contains the text.
        /// </summary>
        protected override bool Matches(Survey x, string text) => x.Title != null && x.Title.ToLower().Contains(text);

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
            // Both ends of the validity period use the same day/month/year pattern and are joined
            // by a spaced dash.
            datesText.Text = $"{item.FromDate:dd/MM/yyyy} - {item.ToDate:dd/MM/yyyy}";
            // The recipients label is written in the code rather than read from string resources,
            // and the NrDestinations count follows it.
            destinationsText.Text = $"Destinatari: {item.NrDestinations}";

            return view;
        }
    }
}
