/*
 * Signup form: it collects a code and a birth date chosen with separate day, month and year
 * pickers, and sends them to SignupViewModel. On success it opens SignupWithCodeActivity for a
 * result, then passes that result back to its own caller and closes.
 */
using Android.App;
using System;
using Android.Widget;
using Android.OS;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using Android.Content;
using MvvmCross.ViewModels;
using Android.Runtime;
using Android.Content.PM;
using EldaTia.App.Droid.Activities;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "SignupActivity")]
    public class SignupActivity : BaseSimpleActivity<SignupViewModel>
    {
        /// <summary>
        /// Marks the request that starts SignupWithCodeActivity, so OnActivityResult only reacts to
        /// that result.
        /// </summary>
        private readonly int REQUEST_CODE = 12;

        private EditText codiceIncaricato;
        private Button inviaCodiceButton;
        private Button bornDay_btn;
        private Button bornMonth_btn;
        private Button bornYear_btn;

        /// <summary>
        /// Each part stays null until its picker returns a value; sending needs all three.
        /// </summary>
        private int? _day = null;
        private int? _month = null;
        private int? _year = null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetUI();

            SetToolbarTitle(GetString(Resource.String.signup_titolo));

            SetHandlerView();
        }

        private void SetHandlerView()
        {
            //Se clicco il bottone 'Data di Nascita' apro il numberDialog per il giorno
            bornDay_btn.Click += (sender, e) =>
            {
                // Day picker from 1 to 31, starting at 1. Whether the day fits the chosen month is
                // only checked when the form is sent.
                var numberDialog = new NumberPickerDialogFragment(this, GetString(Resource.String.birthdayDay_hint), GetString(Resource.String.cancel), 1, 31, 1, (day) =>
                {
                    _day = day;
                    bornDay_btn.Text = day + "";
                });
                numberDialog.Show(SupportFragmentManager, "number");
            };

            //Se clicco il bottone 'Mese' apro il textDialog per il mese
            bornMonth_btn.Click += (sender, e) =>
            {
                // MonthLabels is 1-based here, so month is used with index month - 1; for example,
                // month 3 shows MonthLabels[2].
                var textDialog = new TextPickerDialogFragment(this, GetString(Resource.String.birthdayMonth_hint), GetString(Resource.String.cancel), MonthLabels, 1, (month) =>
                {
                    _month = month;
                    bornMonth_btn.Text = MonthLabels[month - 1];
                });
                textDialog.Show(SupportFragmentManager, "text");
            };

            //Se clicco il bottone 'Anno' apro il numberDialog per l'anno
            bornYear_btn.Click += (sender, e) =>
            {
                // Year picker from 1920 to the current year, starting at 1980.
                var numberDialog = new NumberPickerDialogFragment(this, GetString(Resource.String.birthdayYear_hint), GetString(Resource.String.cancel), 1920, DateTime.Now.Year, 1980, (year) =>
                {
                    _year = year;
                    bornYear_btn.Text = year + "";
                });
                numberDialog.Show(SupportFragmentManager, "number");
            };
        }

        private void SetUI()
        {
            _leftToolbarButton.SetImageResource(Resource.Drawable.ic_angle_left);
            _leftToolbarButton.Visibility = Android.Views.ViewStates.Visible;

            LayoutInflater.Inflate(Resource.Layout.SignupLayout, frameLayout);

            codiceIncaricato = FindViewById<EditText>(Resource.Id.signup_user);
            inviaCodiceButton = FindViewById<Button>(Resource.Id.signup_button);
            bornDay_btn = FindViewById<Button>(Resource.Id.birthday_day);
            bornMonth_btn = FindViewById<Button>(Resource.Id.birthday_month);
            bornYear_btn = FindViewById<Button>(Resource.Id.birthday_year);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The send handler is added in OnResume and removed in OnPause, so it is never
            // attached twice and never runs while the screen is paused.
            inviaCodiceButton.Click += HandleSendCodeRequestButtonPressed;
        }

        protected override void OnPause()
        {
            base.OnPause();
            inviaCodiceButton.Click -= HandleSendCodeRequestButtonPressed;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == REQUEST_CODE)
            {
                // Hands SignupWithCodeActivity's result code back to whoever started this screen,
                // then closes it.
                SetResult(resultCode);
                Finish();
            }
        }

        private void HandleSendCodeRequestButtonPressed(object o, EventArgs e)
        {
            hideSoftKeyboard();

            // Rejects dates that are incomplete or don't exist before building the DateTime. For
            // example, day 31 with month 2 fails because DaysInMonth returns 28 or 29, so the
            // DateTime constructor never throws here.
            if (_year != null && _month != null && _day != null && _day <= DateTime.DaysInMonth((int)_year, (int)_month))
            {
                var birthDay = new DateTime((int)_year, (int)_month, (int)_day, 0, 0, 0);
                ViewModel.HandleSendCodeRequestButtonPressed(codiceIncaricato.Text, birthDay, (result) =>
                {
                    HandleSignupSuccess(result);
                });
            }
            else
            {
                var PickDateErrorMessage = GetString(Resource.String.data_not_valid);
                ShowAlertMessageNotification(GetString(Resource.String.error), PickDateErrorMessage, Core.Config.LanguageKeys.MessageType.ERROR);
            }
        }

        private void HandleSignupSuccess(string codEldaTia)
        {
            var signupWithCodeActivityIntent = new Intent(this, typeof(SignupWithCodeActivity));
            signupWithCodeActivityIntent.PutExtra(SignupWithCodeActivity.PARAM_COD, codEldaTia);
            // Started for a result with REQUEST_CODE, so that OnActivityResult can close this
            // screen once the next step ends.
            StartActivityForResult(signupWithCodeActivityIntent, REQUEST_CODE);
        }
    }
}
