/*
 * Shows a dialog with two pickers, one for the year and one for the week, that together produce a
 * week key. The year list holds the current year first and then earlier years. For the current
 * year, the week list stops at the current week and ends with an "all weeks" entry. Earlier years
 * show weeks 1 to 52. Switching the year picker rebuilds the week list through OnValueChange. The
 * positive button sends either "year-week" or the bare "all weeks" label to OnWeekPicked.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace EldaTia.App.Droid.Src.Fragments
{
    public class WeekPickerDialogFragment : AndroidX.Fragment.App.DialogFragment, NumberPicker.IOnValueChangeListener
    {
        private Context context;
        /// <summary>
        /// allWeeks holds "1" through "52". weeks is the list currently shown, and the week
        /// picker's value is an index into it.
        /// </summary>
        private List<string> allWeeks = new List<string>();
        /// <summary>
        /// Index 0 is the current year, and each next index is one year earlier.
        /// </summary>
        private List<int> years = new List<int>();
        private List<string> weeks = new List<string>();
        private Action<string> OnWeekPicked;
        NumberPicker weekPicker;
        NumberPicker yearPicker;

        public WeekPickerDialogFragment(Context context, Action<string> onWeekPicked)
        {
            this.context = context;
            OnWeekPicked = onWeekPicked;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var layoutInflater = (LayoutInflater)context.GetSystemService(Android.Content.Context.LayoutInflaterService);

            var customView = layoutInflater.Inflate(Resource.Layout.time_picker_costume, null);
            weekPicker = customView.FindViewById<NumberPicker>(Resource.Id.material_week_picker_week);
            weekPicker.SetOnValueChangedListener(this);
            // Both pickers start at 0 so their values can index the weeks and years lists
            // directly.
            weekPicker.MinValue = 0;
            yearPicker = customView.FindViewById<NumberPicker>(Resource.Id.material_week_picker_year);
            yearPicker.SetOnValueChangedListener(this);
            yearPicker.MinValue = 0;

            var materialAlertDialogBuilder = new AlertDialog.Builder(context, Resource.Style.AlertDialogTheme);
            materialAlertDialogBuilder.SetTitle(GetString(Resource.String.data_model_data_model__select_week));
            materialAlertDialogBuilder.SetView(customView);
            materialAlertDialogBuilder.SetNegativeButton(GetString(Resource.String.temperatures_cancel), (s, a) =>
            {

            });
            materialAlertDialogBuilder.SetPositiveButton(GetString(Resource.String.print_ok), (s, a) =>
            {
                var weekString = weeks[weekPicker.Value];
                // Single-digit weeks are zero-padded, so week 7 of 2024 yields "2024-07".
                if (int.TryParse(weekString, out int weekInt) && weekInt < 10)
                {
                    weekString = "0" + weekInt.ToString();
                }
                // The "all weeks" entry is returned without a year. Any other entry gets the
                // chosen year prefixed, so index 1 in 2025 with week 3 yields "2024-03".
                var date = weekString == GetString(Resource.String.weeks_all) ? weekString : years[yearPicker.Value].ToString() + "-" + weekString;
                OnWeekPicked?.Invoke(date);
            });

            // Must run after both pickers are found, because it fills them. Passing 1 gives two
            // years: the current one and the previous one.
            configurePicker(1);
            var materialDialog = materialAlertDialogBuilder.Create();

            return materialDialog;
        }

        private void configurePicker(int previousYears)
        {
            allWeeks.AddRange(Enumerable.Range(1, 52).Select(arg => arg.ToString()));
            weeks = new List<string>(allWeeks);

            var currentYear = DateTime.Now.Year;

            // Runs previousYears + 1 times. In 2025 with previousYears of 1, years becomes [2025,
            // 2024].
            foreach (var iteration in Enumerable.Range(0, previousYears + 1))
            {
                years.Add(currentYear);
                currentYear--;
            }

            yearPicker.SetDisplayedValues(years.Select(arg => arg.ToString()).ToArray());
            weekPicker.SetDisplayedValues(weeks.ToArray());
            yearPicker.MaxValue = years.Count - 1;

            // The year picker starts at index 0, the current year, so the week list is cut first.
            // The selection is then placed on the last entry, which is "all weeks".
            disableFutureWeeks();
            weekPicker.Value = weeks.Count - 1;
        }

        private void enableAllWeeks()
        {
            // Rebuilds only when the list was shortened, so switching between earlier years does
            // no extra work.
            if (weeks.Count != allWeeks.Count)
            {
                weeks = new List<string>(allWeeks);
                weekPicker.SetDisplayedValues(weeks.ToArray());
                weekPicker.MaxValue = weeks.Count - 1;
            }
        }

        private void disableFutureWeeks()
        {
            var culture = CultureInfo.CurrentCulture;
            // The week number depends on the current culture's calendar, with weeks starting on
            // Monday and counted from the first full week. Early January days before that first
            // full week get a week number of 52 or 53 from the previous year.
            var weekNumber = culture.Calendar.GetWeekOfYear(DateTime.Now, CalendarWeekRule.FirstFullWeek, DayOfWeek.Monday);
            // The week number is capped at 52, which turns a 53 into 52 and shows all weeks.
            weekNumber = Math.Min(weekNumber, allWeeks.Count);
            // In week 10 this keeps "1" through "10" and then adds "all weeks", giving 11 entries
            // and a MaxValue of 10.
            weeks = new List<string>(allWeeks.GetRange(0, weekNumber));
            weeks.Add(GetString(Resource.String.weeks_all));
            // The old labels are cleared before MaxValue shrinks, so the picker never pairs the
            // old label array with the new range.
            weekPicker.SetDisplayedValues(null);
            weekPicker.MaxValue = weeks.Count - 1;
            weekPicker.SetDisplayedValues(weeks.ToArray());
        }

        public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
        {
            var id = picker.Id;

            switch (id)
            {
                case Resource.Id.material_week_picker_week:
                    break;
                case Resource.Id.material_week_picker_year:
                    // Value 0 is the current year, which gets the shortened list. Any earlier year
                    // gets the full 52 weeks.
                    if (newVal == 0)
                        disableFutureWeeks();
                    else
                        enableAllWeeks();
                    break;
            }
        }
    }
}
