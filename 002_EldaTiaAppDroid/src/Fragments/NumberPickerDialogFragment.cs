/*
 * Shows a dialog holding one number picker limited to the given range. Each move of the picker
 * updates _current through OnValueChange, and the positive button passes _current to the caller's
 * callback. The cancel button only closes the dialog. The dialog must be built with the full
 * constructor, because the setup values live only in fields and are not saved to the Bundle.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace EldaTia.App.Droid.Src.Fragments
{
    public class NumberPickerDialogFragment : AndroidX.Fragment.App.DialogFragment, NumberPicker.IOnValueChangeListener
    {
        private readonly Android.Content.Context _context;
        private readonly int _min;
        private readonly int _max;
        private int _current;
        private readonly string _title;
        private readonly string _positiveString;
        private Action<int> _clickPositive;

        public NumberPickerDialogFragment()
        {
            
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // When recreated by the system the setup values and callback are gone, so close it.
            if (_context == null || _clickPositive == null)
            {
                ShowsDialog = false;
                DismissAllowingStateLoss();
            }
        }

        public NumberPickerDialogFragment(Android.Content.Context context, string title, string positiveString, int min, int max, int current, Action<int> clickPositive)
        {
            _context = context;
            _min = min;
            _max = max;
            // Because _current starts at the given value, pressing the positive button without
            // moving the picker returns that value unchanged.
            _current = current;
            _positiveString = positiveString;
            _title = title;
            _clickPositive = clickPositive;
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // Layout inflation and the dialog theme both use the Context passed into the
            // constructor, not the fragment's own host.
            var layoutInflater = (LayoutInflater)_context.GetSystemService(Android.Content.Context.LayoutInflaterService);

            var customView = layoutInflater.Inflate(Resource.Layout.custom_layout_hours_for_tours, null);

            var dateTimePickerHours = customView.FindViewById<Android.Widget.NumberPicker>(Resource.Id.dateTimePickerHours);
            dateTimePickerHours.MaxValue = _max;
            dateTimePickerHours.MinValue = _min;
            dateTimePickerHours.Value = _current;
            dateTimePickerHours.SetOnValueChangedListener(this);

            var materialAlertDialogBuilder = new AlertDialog.Builder(_context, Resource.Style.AlertDialogTheme);
            materialAlertDialogBuilder.SetTitle(_title);
            materialAlertDialogBuilder.SetView(customView);
            // The handler is empty because the dialog closes on any button click by itself.
            materialAlertDialogBuilder.SetNegativeButton(GetString(Resource.String.cancel), (s, a) =>
            {

            });
            materialAlertDialogBuilder.SetPositiveButton(_positiveString, (s, a) =>
            {
                // Sends the last value the picker reported. For example, with a range of 1 to 12
                // starting at 8, scrolling to 10 and confirming passes 10.
                _clickPositive(_current);
            });

            var materialDialog = materialAlertDialogBuilder.Create();

            return materialDialog;
        }

        public void OnValueChange(NumberPicker picker, int oldVal, int newVal)
        {
            _current = newVal;
        }
    }
}
