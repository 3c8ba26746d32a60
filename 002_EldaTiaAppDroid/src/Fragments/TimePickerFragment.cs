/*
 * Opens a 24-hour time picker dialog that starts at the hour and minute of a given DateTime. The
 * chosen time is combined with today's date and sent to the handler set by NewInstance. The
 * factory is the only way to build the fragment, because its constructor is private.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;

namespace EldaTia.App.Droid.Src.Fragments
{
    public class TimePickerFragment : AndroidX.Fragment.App.DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();
        private DateTime currently;

        public static TimePickerFragment NewInstance(Action<DateTime> onDateSelected, DateTime currentlyData)
        {
            var fragment = new TimePickerFragment(currentlyData);
            // The handler starts as an empty delegate, so a time chosen with no handler assigned
            // is simply ignored.
            fragment._dateSelectedHandler = onDateSelected;
            return fragment;
        }

        Action<DateTime> _dateSelectedHandler = delegate { };

        private TimePickerFragment(DateTime date)
        {
            currently = date;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = new TimePickerDialog(Activity, Resource.Style.AlertDialogTheme, this, currently.Hour, currently.Minute, true);
            return dialog;
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // The date comes from today, not from the starting value, and seconds are set to zero.
            // Choosing 14:30 therefore yields today at 14:30:00.
            DateTime selectedDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hourOfDay, minute, 0);
            _dateSelectedHandler?.Invoke(selectedDate);
        }
    }
}
