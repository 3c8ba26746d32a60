using System;
using Android.App;
using Android.OS;

namespace EldaTia.App.Droid.Src.Fragments
{
    /// <summary>
    /// Calendar dialog that reports the chosen day as a DateTime at midnight.
    /// </summary>
    public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment
    {
        public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();
        private DateTime currently;

        /// <summary>
        /// Using the factory is required because the constructor is private and the callback is set
        /// here.
        /// </summary>
        public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected, DateTime currentlyData)
        {
            var fragment = new DatePickerFragment(currentlyData);
            fragment._dateSelectedHandler = onDateSelected;
            return fragment;
        }

        Action<DateTime> _dateSelectedHandler = delegate { };

        private DatePickerFragment(DateTime date)
        {
            currently = date;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The dialog counts months from 0, so March is passed as 2.
            var dialog = new DatePickerDialog(Activity, OnDateSet, currently.Year, currently.Month - 1, currently.Day);
            return dialog;
        }

        void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // e.Date has no time of day, so callers get the chosen day at 00:00.
            _dateSelectedHandler?.Invoke(e.Date);
        }
    }
}
