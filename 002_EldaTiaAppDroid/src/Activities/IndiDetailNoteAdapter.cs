/*
 * Fills each row of a lead's notes from the list held by the base adapter, reusing a recycled row
 * when one is given; the reminder line is built from a day and an hour that are stored apart.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Droid.Adapter;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// A lead's notes: date, text and, when one is set, the reminder date and time.
    /// </summary>
    public class IndiDetailNoteAdapter : BaseCellAdapter<IndividuazioniNotes>
    {
        public IndiDetailNoteAdapter(Activity context, List<IndividuazioniNotes> items)
            : base(context, items)
        {
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.item_indi_detail_note, null);
            }

            var dateText = view.FindViewById<TextView>(Resource.Id.indiNoteDateText);
            var noteText = view.FindViewById<TextView>(Resource.Id.indiNoteText);
            var reminderText = view.FindViewById<TextView>(Resource.Id.indiNoteReminderText);

            var item = items[position];
            // A note without a creation date shows an empty date.
            dateText.Text = item.CreatedDate?.ToString("dd/MM/yyyy HH:mm") ?? "";
            noteText.Text = item.Note;

            if (item.DataRemember != null)
            {
                reminderText.Visibility = ViewStates.Visible;
                // Only the day part of DataRemember is used, and HoursRemember is added to it: any
                // time on that day plus 14:30 shows that day at 14:30. With no hour the reminder
                // shows 00:00.
                var reminder = item.DataRemember.Value.Date + (item.HoursRemember ?? System.TimeSpan.Zero);
                reminderText.Text = reminder.ToString("dd/MM/yyyy HH:mm");
            }
            else
            {
                // The reminder is hidden here rather than left as it was, so a recycled row does
                // not keep another note's reminder.
                reminderText.Visibility = ViewStates.Gone;
            }

            return view;
        }
    }
}
