/*
 * Collects an identifying code and a birth date, then hands them to the view model to request a
 * password reset. The day, month and year are picked through separate dialog fragments and stored
 * as nullable ints; the confirm handler checks them and builds the date. When the view model
 * reports success through the callback it receives, step 2 is started for a result. That result
 * decides whether this screen closes too. The confirm handler is attached only while the screen is
 * resumed, and the view model's close-all event is subscribed from create to destroy.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Controls;
using EldaTia.App.Droid.Src.Fragments;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "ResetPasswordStep1Activity")]
    public class ResetPasswordStep1Activity : BaseSimpleActivity<ResetPasswordViewModel>
    {
        /// <summary>
        /// Tags the step 2 launch so OnActivityResult can tell its result apart from any other
        /// returned result.
        /// </summary>
        private readonly int REQUEST_CODE = 17;
        private DateTime? birthDate;
        private EditText codIncaricataEdit;
        private Button dayButton;
        private Button monthButton;
        private Button yearButton;
        private Button confermaButton;
        /// <summary>
        /// Each part stays null until its picker confirms a value, and confirm accepts the date
        /// only when all three are set.
        /// </summary>
        private int? _day;
        private int? _month;
        private int? _year;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribed here and removed in OnDestroy, so the view model can close this screen
            // even while it sits behind step 2.
            ViewModel.OnCloseAllActivitiesInvoke += CloseActivity;

            LayoutInflater.Inflate(Resource.Layout.activity_reset_password_step_1, frameLayout);

            _leftToolbarButton.Visibility = Android.Views.ViewStates.Visible;
            var testoReimpostaTextView = FindViewById<TextView>(Resource.Id.reset_password_testoReimposta_textView);
            var titleTextView = FindViewById<TextView>(Resource.Id.title_textview);
            codIncaricataEdit = FindViewById<EditText>(Resource.Id.reset_password_cod_incaricata_edit);
            var codIncaricataTextview = FindViewById<TextView>(Resource.Id.reset_password_cognome_textView);
            dayButton = FindViewById<Button>(Resource.Id.reset_password_birthDay);
            monthButton = FindViewById<Button>(Resource.Id.reset_password_birthMonth);
            yearButton = FindViewById<Button>(Resource.Id.reset_password_birthYear);
            confermaButton = FindViewById<Button>(Resource.Id.button_conferma);

            titleTextView.Text = GetString(Resource.String.resetPasswordStep1_title);
            testoReimpostaTextView.Text = GetString(Resource.String.resetPasswordStep1_testoReset);
            codIncaricataTextview.Text = GetString(Resource.String.resetPasswordStep1_codiceIncaricata);

            dayButton.Text = GetString(Resource.String.resetPasswordStep1_birthDate);
            // The day picker allows 1 to 31 whatever month is chosen, so impossible dates such as
            // 31 February are rejected only at confirm.
            dayButton.Click += delegate
            {
                var frag = new NumberPickerDialogFragment(this, GetString(Resource.String.resetPasswordStep1_birthDate), GetString(Resource.String.common_confirm), 1, 31, 1, (day) =>
                {
                    _day = day;
                    dayButton.Text = day.ToString();
                });
                frag.Show(SupportFragmentManager, "number");
            };

            monthButton.Text = GetString(Resource.String.resetPasswordStep1_birthMonth_hint);
            monthButton.Click += delegate
            {
                var frag = new TextPickerDialogFragment(this, GetString(Resource.String.resetPasswordStep1_birthMonth), GetString(Resource.String.common_confirm), MonthLabels, 1, (month) =>
                {
                    _month = month;
                    // The picked month is treated as 1-based, so month 1 shows MonthLabels[0].
                    monthButton.Text = MonthLabels[month - 1];
                });
                frag.Show(SupportFragmentManager, "text");
            };

            yearButton.Text = GetString(Resource.String.resetPasswordStep1_birthYear);
            yearButton.Click += delegate
            {
                // Years run from 1920 to the current year, and the picker starts at 1980.
                var frag = new NumberPickerDialogFragment(this, GetString(Resource.String.resetPasswordStep1_birthYear_hint), GetString(Resource.String.common_confirm), 1920, DateTime.Now.Year, 1980, (year) =>
                {
                    _year = year;
                    yearButton.Text = year.ToString();
                });
                frag.Show(SupportFragmentManager, "number");
            };

            // Prefills the code saved in user preferences, or leaves the field empty when none is
            // stored.
            codIncaricataEdit.Text = !string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.CodIncaricata) ? AppManager.Instance.JustUserPreferences.CodIncaricata : string.Empty;
            codIncaricataEdit.Hint = GetString(Resource.String.resetPasswordStep1_codiceIncaricata_hint);
            SetToolbarTitle(GetString(Resource.String.common_resetPassword));
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Pairing this with the removal in OnPause keeps one subscription, however many times
            // the screen resumes.
            confermaButton.Click += HandleResetPasswordButtonPressed;
        }

        protected override void OnPause()
        {
            base.OnPause();
            confermaButton.Click -= HandleResetPasswordButtonPressed;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.OnCloseAllActivitiesInvoke -= CloseActivity;
        }

        private void HandleResetPasswordButtonPressed(object o, EventArgs e)
        {
            hideSoftKeyboard();
            // The DaysInMonth check keeps the DateTime constructor from throwing on an impossible
            // date. For example, 31/4/1990 fails because April has 30 days, and 29/2/2001 fails
            // against 28 days, while 29/2/2000 passes.
            if ((_year != null ) && (_month != null ) && (_day != null ) && _day.Value <= DateTime.DaysInMonth(_year.Value, _month.Value))
            {
                birthDate = new DateTime(_year.Value, _month.Value, _day.Value);
                // HandleResetSuccess is passed as a callback, so step 2 opens only when the view
                // model invokes it.
                ViewModel.HandleResetPasswordButtonPressed(codIncaricataEdit.Text, birthDate, HandleResetSuccess);
            }
            else
            { 
                // A missing part and an impossible date both get the same warning.
                this.ShowAlertMessageNotification(GetString(Resource.String.common_warning), this.GetString(Resource.String.error_resetPassword_missingField), LanguageKeys.MessageType.Info);
            }
        }

        private void HandleResetSuccess()
        {
            var intent = new Android.Content.Intent(this, typeof(ResetPasswordStep2Activity));
            // Starting step 2 for a result routes its outcome back through OnActivityResult with
            // REQUEST_CODE.
            StartActivityForResult(intent, REQUEST_CODE);
        }

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Android.App.Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == REQUEST_CODE && resultCode != Result.FirstUser)
            {
                // Passes step 2's Ok or Canceled result on to this screen's caller and closes. Step
                // 2's button back to step 1 answers FirstUser, which leaves this screen open.
                SetResult(resultCode);
                Finish();
            }
        }

        private void CloseActivity()
        {
            // Skips Finish when the screen is already finishing, for example after step 2's result
            // has closed it.
            if (!IsFinishing)
            {
                Finish();
            }
        }
    }
}
