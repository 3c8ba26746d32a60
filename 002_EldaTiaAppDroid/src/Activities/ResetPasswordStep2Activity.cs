/*
 * Takes the SMS code and a new password typed twice, and passes them to the view model. It then
 * closes with Ok or Canceled, depending on which view model event fires, which step 1 forwards to
 * its own caller. The step-back button clears the stored reset state and returns FirstUser, so
 * step 1 stays open. Back must be pressed twice, with the second press landing before the timer
 * finishes; that press closes all activities. The success and failure events are subscribed only
 * while resumed, and logout from create to destroy.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Controls;
using EldaTia.App.Droid.Src.Utilities;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "ResetPasswordStep2Activity", LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class ResetPasswordStep2Activity : BaseSimpleActivity<ResetPasswordWithCodeViewModel>
    {
        /// <summary>
        /// Counts back presses toward the double-press exit, and HandleTimerFinish resets it to
        /// zero.
        /// </summary>
        private int _backButtonPressedCount;
        /// <summary>
        /// Bounds the window in which a second back press counts.
        /// </summary>
        VQTimer _timer;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Removed again in OnDestroy.
            ViewModel.OnLogoutInvoke += GoToLoginPage;

            LayoutInflater.Inflate(Resource.Layout.activity_reset_password_step_2, frameLayout);

            _leftToolbarButton.Visibility = Android.Views.ViewStates.Visible;
            var infoReset = FindViewById<TextView>(Resource.Id.info_reset);
            infoReset.Text = GetString(Resource.String.resetPasswordStep2_infoReset);

            var codiceSMSEdit = FindViewById<EditText>(Resource.Id.reset_password_codiceSMS_edit);
            var passwordEdit = FindViewById<EditText>(Resource.Id.reset_password_password_edit);
            var passwordConfirmEdit = FindViewById<EditText>(Resource.Id.reset_password_password_conferma_edit);
            var resetButton = FindViewById<Button>(Resource.Id.reset_password_button);
            var reGenerateCodeBtn = FindViewById<Button>(Resource.Id.reset_password_button_generateCode);

            codiceSMSEdit.Hint = GetString(Resource.String.resetPasswordStep2_codiceSMS_hint);
            resetButton.Click += delegate
            {
                hideSoftKeyboard();
                ViewModel.HandleResetButtonPressed(codiceSMSEdit.Text, passwordEdit.Text, passwordConfirmEdit.Text);
            };

            reGenerateCodeBtn.Text = GetString(Resource.String.resetPasswordStep2_buttonStepBack_Label);
            reGenerateCodeBtn.Click += (a, c) =>
            {
                // Clearing the stored code here means the code from this attempt is not prefilled
                // the next time this screen opens.
                AppManager.Instance.JustUserPreferences.ResetCodeActiveExist = false;
                StaticConf.CodReset = null;
                // Torna allo step 1 del reset
                SetResult(Result.FirstUser);
                // Calls the base handler directly, skipping this class's double-press override, so
                // the screen leaves at once with the FirstUser result.
                base.OnBackPressed();
            };


            // Uses the stored code once and then clears it.
            if (!string.IsNullOrEmpty(StaticConf.CodReset))
            {
                codiceSMSEdit.Text = StaticConf.CodReset;
                StaticConf.CodReset = null;
            }

            _backButtonPressedCount = 0;
            _timer = new VQTimer(2500, 1000);
            _timer.OnTimerFinish += HandleTimerFinish;
            SetToolbarTitle(GetString(Resource.String.common_resetPassword));

            
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reset outcomes are handled only while this screen is in the foreground.
            ViewModel.OnResetSuccess += HandleResetSuccess;
            ViewModel.OnResetFail += HandleResetFail;
        }

        protected override void OnPause()
        {
            base.OnPause();
            ViewModel.OnResetSuccess -= HandleResetSuccess;
            ViewModel.OnResetFail -= HandleResetFail;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel.OnLogoutInvoke -= GoToLoginPage;
        }

        public override void OnBackPressed()
        {
            ++_backButtonPressedCount;
            // Trace: the first press sets the count to 1, shows the warning and starts the timer.
            // A second press before the timer finishes sets it to 2 and closes everything. Once
            // the timer finishes, the count returns to 0 and the next press acts as a first press
            // again.
            if (_backButtonPressedCount > 1)
            {
                if (!_timer.IsFinish)
                {
                    ViewModel.CloseAllActivities();
                    Finish();
                }
            }
            else
            {
                ShowAlertMessageNotification(string.Empty, GetString(Resource.String.message_backToCloseApp), LanguageKeys.MessageType.Warning);
                _timer.Start();
            }
        }

        private void HandleResetSuccess()
        {
            // Step 1 receives Ok, passes it on and closes as well.
            SetResult(Result.Ok);
            Finish();
        }

        private void HandleResetFail()
        {
            // Canceled also makes step 1 pass the result on and close.
            SetResult(Result.Canceled);
            Finish();
        }

        private void HandleTimerFinish()
        {
            this._backButtonPressedCount = 0;
        }
    }
}
