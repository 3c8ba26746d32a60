/*
 * Lets the user pick one week from ViewModel.Params.WeekCopy with radio buttons and confirm the
 * rows listed for it. One radio button is created for each week. Its id and label both come from
 * the week string's last two characters, and later lookups rebuild the id from that same suffix.
 * On start the last week is highlighted. The first checked change clears that highlight, then
 * every change recolors all buttons and passes the matching week string to SetWeekSelected.
 * OnRefreshListTratteCopia rebuilds the adapter on the UI thread, and the handlers subscribed in
 * OnCreate are removed in OnDestroy.
 */
using EldaTia.App.Core.ViewModels;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Linq;
using Android.Graphics;
using static Java.Util.Jar.Attributes;
using System;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "TratteCopyActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TratteCopyActivity : BasePageActivity<TratteCopyViewModel>, RadioGroup.IOnCheckedChangeListener
    {
        private ListView tratteCopylist;
        private TextView lblNoData;
        private Button confirmTratte;
        private TratteCopyAdapter adapterCopyTratte;
        private RadioGroup radioWeeks;

        protected override void OnCreate(Bundle bundle)
        {
            SetTheme(Resource.Style.TratteCopyTheme);
            base.OnCreate(bundle);

            LayoutInflater.Inflate(Resource.Layout.tratte_activity_copy, frameLayout);

            SetToolbar();
            InitializeUI();
            SetHandlers();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The starting highlight is only a background and text color; no radio button is
            // checked by this call.
            SetLastWeekBackground(Resource.Drawable.radio_button_selected_background, Resource.Color.basic);
        }

        private void SetLastWeekBackground(int background, int textColor)
        {
            // WeekCopy must not be empty, because Count - 1 would then be -1 and the indexer would
            // throw. Each entry must end in two digits; for "W07", the suffix "07" parses to id 7.
            string lastWeek = ViewModel.Params.WeekCopy[ViewModel.Params.WeekCopy.Count - 1];
            var radioButton = FindViewById<RadioButton>(int.Parse(lastWeek.Substring(lastWeek.Length - 2)));
            // FindViewById returns null when no view has that id, and the button is then left
            // unchanged.
            if (radioButton != null)
            {
                radioButton.SetBackgroundResource(background);
                radioButton.SetTextColor(GetColorStateList(textColor));
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The view model subscription is removed so it no longer calls UpdateUI after the
            // activity is destroyed.
            RemoveHandlers();
        }

        private void RemoveHandlers()
        {
            ViewModel.OnRefreshListTratteCopia -= UpdateUI;
            this.confirmTratte.Click -= ConfirmTratte_Click;
        }

        private void SetHandlers()
        {
            ViewModel.OnRefreshListTratteCopia += UpdateUI;
            this.confirmTratte.Click += ConfirmTratte_Click;
        }

        private void UpdateUI()
        {
            RunOnUiThread(() => {
                // A new adapter is built from TratteCopiaRows on every refresh, and
                // NotifyDataSetChanged is then called on it.
                SetAdapter();
                (tratteCopylist.Adapter as TratteCopyAdapter).NotifyDataSetChanged();
                // When TratteCopiaRows is null, the comparison null > 0 is false, so "no data"
                // shows for both a null list and an empty one.
                this.lblNoData.Visibility = ViewModel.TratteCopiaRows?.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            });
        }

        private void SetAdapter()
        {
            adapterCopyTratte = new TratteCopyAdapter(this, ViewModel.TratteCopiaRows);

            tratteCopylist.Adapter = adapterCopyTratte;
        }

        private void ConfirmTratte_Click(object sender, EventArgs e)
        {
            // Confirming only calls ConfermaTratte; it does not use radioWeeks or the adapter.
            ViewModel.ConfermaTratte();
        }

        private void InitializeUI()
        {
            this.lblNoData = FindViewById<TextView>(Resource.Id.txtNoDataCopia);
            this.tratteCopylist = FindViewById<ListView>(Resource.Id.listViewCopyTratte);
            this.confirmTratte = FindViewById<Button>(Resource.Id.confirmTratte);
            this.radioWeeks = FindViewById<RadioGroup>(Resource.Id.radioWeeks);
         
            AddWeekButtons();

            this.radioWeeks.SetOnCheckedChangeListener(this);
        }

        private void AddWeekButtons()
        {
            foreach (var week in ViewModel.Params.WeekCopy)
            {
                AddWeekButton(week);
            }
        }

        private void AddWeekButton(string week)
        {
            var radioButton = new RadioButton(this);
            // Two weeks whose strings end in the same two digits would get the same id, and
            // FindViewById would then return only one of them.
            radioButton.Id = int.Parse(week.Substring(week.Length - 2));
            radioButton.Text = week.Substring(week.Length - 2);
            radioButton.SetPadding(10, 10, 10, 10);
            // The transparent button drawable leaves only the background resource to show whether
            // a button is selected.
            radioButton.SetButtonDrawable(GetDrawable(Resource.Color.transparent));
            radioButton.SetBackgroundResource(Resource.Drawable.radio_button_deselected_background);
            radioButton.Elevation = 4;
            radioButton.Gravity = Android.Views.GravityFlags.Center;
            radioButton.TextSize = 22;
            radioButton.TextAlignment = Android.Views.TextAlignment.Gravity;
            RadioGroup.LayoutParams layoutParams = new RadioGroup.LayoutParams(
                    ViewGroup.LayoutParams.WrapContent,
                    ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(10, 10, 10, 10);
            radioButton.LayoutParameters = layoutParams;
            this.radioWeeks.AddView(radioButton);
        }
        
        private void SetToolbar()
        {
            titleToolbar.Text = GetString(Resource.String.tratteCopiaTitle);
            titleToolbar.TextSize = 17;
        }

        /// <summary>
        /// This flag lets the OnStart highlight be cleared exactly once, on the first selection.
        /// </summary>
        bool isFirstWeekChange = true;
        public void OnCheckedChanged(RadioGroup group, int selectedWeek)
        {
            if (isFirstWeekChange)
            {
                SetLastWeekBackground(Resource.Drawable.radio_button_deselected_background, Resource.Color.light_grey);
                isFirstWeekChange = false;
            }

            SetRadioTextColor();

            // The checked id is formatted with D2 so it matches the suffix: id 7 becomes "07".
            // FirstOrDefault passes null to SetWeekSelected if no week matches.
            var week =   ViewModel.Params.WeekCopy.Where(x=> x.Substring(x.Length - 2) == selectedWeek.ToString("D2")).FirstOrDefault();
            ViewModel.SetWeekSelected(week);
        }

        private void SetRadioTextColor()
        {
            RunOnUiThread(() =>
            {
                foreach (var selectWeek in ViewModel.Params.WeekCopy)
                {
                    var radioButton = FindViewById<RadioButton>(int.Parse(selectWeek.Substring(selectWeek.Length - 2)));
                    if (radioButton != null)
                    {
                        // Only the text color follows the checked state here: basic when checked,
                        // light_grey otherwise. Backgrounds are not changed.
                        radioButton.SetTextColor(radioButton.Checked ? GetColorStateList(Resource.Color.basic) : GetColorStateList(Resource.Color.light_grey));
                    }
                }
            });
        }
    }
}
