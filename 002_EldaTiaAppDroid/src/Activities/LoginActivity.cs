/*
 * Shows the login screen: it prefills the stored username, passes the typed credentials to the
 * view model, and finishes itself once login, signup, password reset or password change succeeds.
 * Success and close-all handlers are attached in OnCreate. Loading, error and change-password
 * handlers are attached in OnResume and removed in OnPause, so they act only while the screen is
 * in the foreground. Child screens are started for a result, and OnActivityResult turns an Ok
 * result into HandleLoginSuccess. Leaving with Back takes two presses within a timer window.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Core;
using SortType = EldaTia.App.Core.Config.LanguageKeys.SortType;
using EldaTia.App.Droid.Src.Fragments;
using MessageType = EldaTia.App.Core.Config.LanguageKeys.MessageType;
using EldaTia.App.Droid.Src.Utilities;
using Microsoft.Maui.Devices;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "LoginActivity")]
    public class LoginActivity : BaseSimpleActivity<LoginViewModel>
    {
        /// <summary>
        /// Request codes tell OnActivityResult which child screen returned, so the four values must
        /// stay distinct.
        /// </summary>
        readonly int REQUEST_CODE_SIGNUP = 18;
        readonly int REQUEST_CODE_RESET_PASSWORD = 14;
        readonly int REQUEST_CODE_RESET_PASSWORD_STEP2 = 16;
        readonly int REQUEST_CODE_CHANGE_PASSWORD = 15;
        /// <summary>
        /// Back presses since the timer last finished; HandleTimerFinish resets it to zero.
        /// </summary>
        int _backButtonPressedCount;
        VQTimer _timer;

        EditText _passwordEditText;
        EditText _usernamEditText;

        TextView eldaTiaTextView;

        #region Lifecyle
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Stores the app version name, platform name and OS version string before the base
            // activity is created.
            AppManager.Instance.AppUtilities.SaveAppSettings(PackageManager.GetPackageInfo(PackageName, 0).VersionName, DeviceInfo.Platform.ToString(), DeviceInfo.VersionString);
            base.OnCreate(savedInstanceState);

            // Removing before adding keeps the handler from being attached twice to the same view
            // model.
            ViewModel.OnLoginSuccess -= HandleLoginSuccess;
            ViewModel.OnLoginSuccess += HandleLoginSuccess;

            ViewModel.OnCloseAllActivitiesInvoke += CloseActivity;

            LayoutInflater.Inflate(Resource.Layout.ac_login, frameLayout);
            _usernamEditText = FindViewById<EditText>(Resource.Id.etxtUsername);
            _passwordEditText = FindViewById<EditText>(Resource.Id.etxtPassword);
            // Empty when no stored preferences exist, so the field never receives null from here.
            _usernamEditText.Text = (ViewModel.UserPrefsJust != null) ? ViewModel.UserPrefsJust.Username : string.Empty;

            eldaTiaTextView = FindViewById<TextView>(Resource.Id.txtView_title);
            Typeface tf = Typeface.CreateFromAsset(Assets, "Fonts/RobotoSlab_Light.ttf");
            eldaTiaTextView.Typeface = tf;

            var loginButton = FindViewById<Button>(Resource.Id.btnLogin);
            // The keyboard is hidden before the view model handles the attempt, so loading or
            // error feedback is not covered by it.
            loginButton.Click += (a, c) => {
                hideSoftKeyboard();
                ViewModel.HandleLoginButtonPressed(_usernamEditText.Text, _passwordEditText.Text);
            };

            var resetPasswordButton = FindViewById<Button>(Resource.Id.btnResetPassword);
            resetPasswordButton.Click += (a, c) => {
                // An already active reset code skips step one and opens step two directly.
                if (AppManager.Instance.JustUserPreferences.ResetCodeActiveExist)
                {
                    StartActivityForResult(typeof(ResetPasswordStep2Activity), REQUEST_CODE_RESET_PASSWORD_STEP2);
                }
                else
                {
                    Intent i = new Intent(this, typeof(ResetPasswordStep1Activity));
                    StartActivityForResult(i, REQUEST_CODE_RESET_PASSWORD);
                }
            };

            TextView signupButtonHeader = FindViewById<TextView>(Resource.Id.txtView_showSignup);
            TextView signupButton = FindViewById<TextView>(Resource.Id.txtView_signup);
            SpannableString content = new SpannableString(GetString(Resource.String.button_signup_message));
            // The underline spans the whole text, from 0 to its length; ExclusiveExclusive leaves
            // text inserted at either edge without it.
            content.SetSpan(new UnderlineSpan(), 0, content.Length(), SpanTypes.ExclusiveExclusive);
            signupButton.TextFormatted = content;
            signupButton.Click += (a, c) => {
                StartActivityForResult(typeof(SignupActivity), REQUEST_CODE_SIGNUP);
            };

            _backButtonPressedCount = 0;
            // After 2500 ms the timer finishes and clears the press count, so a second Back must
            // come within that window.
            _timer = new VQTimer(durationMs: 2500, countDownInterval: 1000);
            _timer.OnTimerFinish += HandleTimerFinish;
        }

        protected override void OnResume()
        {
            // These subscriptions last only while the activity is resumed, so events raised while
            // it is paused or behind a child screen do not reach it.
            ViewModel.OnLoadingStart += ShowUILoadingIndicator;
            ViewModel.OnLoadingEnd += HideUILoadingIndicator;

            ViewModel.OnLoginOrResetError += NotifyLoginOrResetError;

            ViewModel.OnLoginNeedChangePassword += HandleLoginNeedChangePassword;

            // The password is cleared on every resume, including the return from a child screen
            // that did not succeed.
            _passwordEditText.Text = string.Empty;

            base.OnResume();

            // Resuming with an active reset code reopens step two, and any loading indicator still
            // shown is hidden first.
            if (AppManager.Instance.JustUserPreferences.ResetCodeActiveExist)
            {
                HideUILoadingIndicator();
                StartActivityForResult(typeof(ResetPasswordStep2Activity), REQUEST_CODE_RESET_PASSWORD_STEP2);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            ViewModel.OnLoadingStart -= ShowUILoadingIndicator;
            ViewModel.OnLoadingEnd -= HideUILoadingIndicator;

            ViewModel.OnLoginOrResetError -= NotifyLoginOrResetError;

            ViewModel.OnLoginNeedChangePassword -= HandleLoginNeedChangePassword;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _timer.OnTimerFinish -= HandleTimerFinish;

            ViewModel.OnCloseAllActivitiesInvoke -= CloseActivity;
        }

        public override void OnBackPressed()
        {
            // Example: first press gives count 1, which shows the warning and starts the timer. A
            // second press before the timer finishes gives count 2, which closes all activities
            // and goes back. If the timer finishes first, the count returns to 0 and the next
            // press counts as the first again.
            _backButtonPressedCount++;

            if (_backButtonPressedCount <= 1)
            {
                ShowAlertMessageNotification(string.Empty, GetString(Resource.String.notification_backbutton_message), MessageType.Warning);
                _timer.Start();
            }
            else
            {
                if (!_timer.IsFinish)
                {
                    ViewModel.CloseAllActivities();

                    base.OnBackPressed();
                }
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // An Ok result from reset, reset step two or change password counts as a completed
            // login. Any other result leaves this screen open.
            if (requestCode == REQUEST_CODE_RESET_PASSWORD || requestCode == REQUEST_CODE_CHANGE_PASSWORD || requestCode == REQUEST_CODE_RESET_PASSWORD_STEP2)
            {
                if (resultCode == Result.Ok)
                {
                    HandleLoginSuccess();
                }
            }
            if (requestCode == REQUEST_CODE_SIGNUP && resultCode == Result.Ok)
            {
                HandleLoginSuccess();
            }
        }

        #endregion

        #region Handlers

        private void HandleTimerFinish()
        {
            _backButtonPressedCount = 0;
        }

        private void HandleLoginSuccess()
        {
            // Sets the global logged-in flag, then detaches the handler so later success events do
            // not run it again, then closes the screen.
            StaticConf.isLogged = true;
            ViewModel.OnLoginSuccess -= HandleLoginSuccess;
            CloseActivity();
        }

        private void CloseActivity()
        {
            // Close-all and login success can both arrive, and this guard stops Finish from being
            // called a second time.
            if (!IsFinishing)
            {
                Finish();
            }
        }

        private void NotifyLoginOrResetError(string message)
        {
            // Shows the view model's message under the localized error title.
            ShowAlertMessageNotification(GetString(Resource.String.notification_error_title), message, EldaTia.App.Core.Config.LanguageKeys.MessageType.Error);
        }

        /// <summary>
        /// Opened for a result with the credentials as extras, so a successful change completes this
        /// login through OnActivityResult.
        /// </summary>
        private void HandleLoginNeedChangePassword()
        {
            Intent i = new Intent(this, typeof(ChangePasswordActivity));
            // Both fields are read when the event fires, so the change screen receives the
            // credentials as currently typed.
            i.PutExtra(ChangePasswordActivity.PARAM_USERNAME, _usernamEditText.Text);
            i.PutExtra(ChangePasswordActivity.PARAM_PASSWORD, _passwordEditText.Text);
            StartActivityForResult(i, REQUEST_CODE_CHANGE_PASSWORD);
        }

        #endregion
    }
}
