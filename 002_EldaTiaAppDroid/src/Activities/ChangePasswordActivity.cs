/*
 * Lets the user set a new password. The form is inflated into the simple base layout, and the two
 * entered values go to the view model when the confirm button is pressed. On success the activity
 * sets an OK result and finishes. When the view model was not reached through navigation, the
 * username and old password come from the intent extras named by the two constants.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Droid;
using EldaTia.App.Droid.Activities;
using EldaTia.App.Core.ViewModels;

namespace EldaTia.App.Droid.Activities
{
	[Activity(Label = "ChangePasswordActivity")]
	public class ChangePasswordActivity : BaseSimpleActivity<ChangePasswordViewModel>
	{
        /// <summary>
        /// Intent extra keys read in OnCreate when the view model's parameters are not marked as
        /// navigation-active.
        /// </summary>
        public static readonly string PARAM_USERNAME = "username";
        public static readonly string PARAM_PASSWORD = "password";

        /// <summary>
        /// Invoked after the activity has finished on a successful change.
        /// </summary>
        public System.Action OnChangeSuccess;
        TextView infoPasswordText;

        EditText passwordEdit;
        EditText passwordConfirmEdit;
        Button confermaRegistrazioneButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Create your application here
            this.LayoutInflater.Inflate(Resource.Layout.user_areachange_password, frameLayout);

            _leftToolbarButton.Visibility = Android.Views.ViewStates.Visible;
            infoPasswordText = FindViewById<TextView>(Resource.Id.user_changepassword_info);
            infoPasswordText.Text = GetString(Resource.String.user_area_change_password_info);

            passwordEdit = FindViewById<EditText>(Resource.Id.user_changepassword_passwordEditText);
            passwordConfirmEdit = FindViewById<EditText>(Resource.Id.user_changepassword_passwordConfirmEditText);

            confermaRegistrazioneButton = FindViewById<Button>(Resource.Id.user_confermaRegistrazioneButton);

            // Opened by an intent (the login's expired password) the view model has no parameters yet.
            ViewModel.Parameters ??= new ChangePasswordViewModel.Param(null, null, false);
            // Missing extras become empty strings, never null.
            if (!ViewModel.Parameters.IsNavigationActive)
            {
                ViewModel.Parameters.Username = Intent.GetStringExtra(PARAM_USERNAME) ?? string.Empty;
                ViewModel.Parameters.OldPassword = Intent.GetStringExtra(PARAM_PASSWORD) ?? string.Empty;
            }

            confermaRegistrazioneButton.Click += delegate
            {
                // The keyboard is dismissed before the values are submitted.
                hideSoftKeyboard();
                ViewModel.HandleChangeButtonPressed(passwordEdit.Text, passwordConfirmEdit.Text);
            };

            SetToolbarTitle(GetString(Resource.String.user_area_change_password_title));
            ViewModel.OnChangeSuccess += HandleChangeSuccess;
        }

        void HandleChangeSuccess()
        {
            // The OK result tells the starting activity that the change succeeded.
            SetResult(Result.Ok);
            Finish();
            OnChangeSuccess?.Invoke();
        }
    }
}
