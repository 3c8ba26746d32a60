/*
 * Shows a list of text labels in a number picker and returns the position of the chosen label. The
 * picker's numeric range is mapped one to one onto the label array, so the callback receives a
 * position, not the label text. OnValueChange keeps _current in step with the picker, and the
 * positive button passes _current to the callback. The fragment only works when built through the
 * full constructor, because the labels and callback are held only in fields.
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
    public class TextPickerDialogFragment : AndroidX.Fragment.App.DialogFragment, NumberPicker.IOnValueChangeListener
    {
        private readonly Android.Content.Context _context;
        private int _current;
        private readonly string _title;
        private readonly string _positiveString;
        private readonly string[] _labelsArray;
        private Action<int> _clickPositive;

        public TextPickerDialogFragment()
        {

        }

        public TextPickerDialogFragment(Android.Content.Context context, string title, string positiveString, string[] labelArray, int current, Action<int> clickPositive)
        {
            _context = context;
            _current = current;
            _positiveString = positiveString;
            _title = title;
            _labelsArray = labelArray;
            _clickPositive = clickPositive;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Recreated by the system through the empty constructor: the labels and the callback
            // cannot be restored, so the dialog is closed instead of being built.
            if (_labelsArray == null)
            {
                ShowsDialog = false;
                DismissAllowingStateLoss();
            }
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            var layoutInflater = (LayoutInflater)_context.GetSystemService(Android.Content.Context.LayoutInflaterService);

            var customView = layoutInflater.Inflate(Resource.Layout.custom_layout_hours_for_tours, null);

            var dateTimePickerHours = customView.FindViewById<Android.Widget.NumberPicker>(Resource.Id.dateTimePickerHours);
            dateTimePickerHours.MinValue = 1;
            // The range runs from 1 to the number of labels, so positions are 1-based. With three
            // labels the values are 1, 2 and 3, and value 2 shows _labelsArray[1].
            dateTimePickerHours.MaxValue = _labelsArray.Length;

           

            // The caller's current value must use the same 1-based position to select the intended
            // label.
            dateTimePickerHours.Value = _current;

            // The label array's length exactly equals MaxValue minus MinValue plus one, which
            // NumberPicker requires before it will show the labels.
            dateTimePickerHours.SetDisplayedValues(_labelsArray);
            dateTimePickerHours.SetOnValueChangedListener(this);

            var materialAlertDialogBuilder = new AlertDialog.Builder(_context, Resource.Style.AlertDialogTheme);
            materialAlertDialogBuilder.SetTitle(_title);
            materialAlertDialogBuilder.SetView(customView);
            materialAlertDialogBuilder.SetNegativeButton(GetString(Resource.String.back), (s, a) =>
            {

            });
            materialAlertDialogBuilder.SetPositiveButton(_positiveString, (s, a) =>
            {
                // Passes the 1-based position, so confirming the first label passes 1.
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
