/*
 * Collects the SMS code, username, password and password confirmation typed by the user and passes
 * them to the view model's registration call, together with a code read from the launching intent.
 * The view model reports back through its success and fail events. On success the activity
 * finishes with Ok, and on failure with Canceled, so the caller can read the outcome. The button
 * and view-model handlers are attached in OnResume and detached in OnPause, so responses are
 * handled only while the activity is in the foreground.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Fragments;
using AndroidX.Core.Content;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Activity per completare la registrazione con il codice ricevuto via SMS
    /// </summary>
    [Activity(Label = "SignupWithCodeActivity")]
    public class SignupWithCodeActivity : BaseSimpleActivity<SignupWithCodeViewModel>
    {
        #region properties
        private TextView infoPasswordText;

        private EditText codiceSMSEdit;
        private EditText usernameEdit;
        private EditText passwordEdit;
        private EditText passwordConfirmEdit;

        private Button confermaRegistrazioneButton;
        /// <summary>
        /// Code taken from the intent extra keyed by PARAM_COD in OnCreate; it is forwarded
        /// unchanged with every registration attempt.
        /// </summary>
        private string _eldaTiaCode;
        #endregion

        /// <summary>
        /// Extra key a caller must use when putting the code into the starting intent.
        /// </summary>
        public static readonly string PARAM_COD = "codEldaTia";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _leftToolbarButton.SetImageResource(Resource.Drawable.ic_back);
            _leftToolbarButton.Visibility = Android.Views.ViewStates.Visible;

            // The layout is inflated into the base class's frameLayout first, because the
            // FindViewById calls below return null for views that are not yet in the hierarchy.
            LayoutInflater.Inflate(Resource.Layout.layout_signup_conferma, frameLayout);
            infoPasswordText = FindViewById<TextView>(Resource.Id.txt_info_password);
            infoPasswordText.Text = GetString(Resource.String.sms_conferma_info_password);

            codiceSMSEdit = FindViewById<EditText>(Resource.Id.codice_sms_sms_edit);

            usernameEdit = FindViewById<EditText>(Resource.Id.edit_text_user_name);
            passwordEdit = FindViewById<EditText>(Resource.Id.editTextPassword);
            passwordConfirmEdit = FindViewById<EditText>(Resource.Id.editTextPasswordConfirm);

            confermaRegistrazioneButton = FindViewById<Button>(Resource.Id.buttonRegistra);

            // The fallback turns a missing extra into an empty string, so the view model never
            // receives null for this argument.
            _eldaTiaCode = Intent.GetStringExtra(PARAM_COD) ?? "";
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Attaching here and detaching in OnPause keeps exactly one subscription per
            // foreground period; attaching without the matching removal would run each handler
            // once more after every resume.
            confermaRegistrazioneButton.Click += HandlConfirmButtonPressed;
            ViewModel.OnSignupSuccess += HandleSignupSuccess;
            ViewModel.OnSignupFail += HandleSignupFail;
        }

        protected override void OnPause()
        {
            base.OnPause();
            confermaRegistrazioneButton.Click -= HandlConfirmButtonPressed;
            ViewModel.OnSignupSuccess -= HandleSignupSuccess;
            ViewModel.OnSignupFail -= HandleSignupFail;
        }

        #region handlers
        private void HandlConfirmButtonPressed(object o, EventArgs e)
        {
            // The text of all four fields is passed as typed, with no checks in the activity,
            // including whether the two passwords match.
            ViewModel.RegisterButtonPressed(codiceSMSEdit.Text, usernameEdit.Text, passwordEdit.Text, passwordConfirmEdit.Text, _eldaTiaCode);
        }

        private void HandleSignupSuccess()
        {
            // SetResult must come before Finish for the result code to reach the calling activity.
            SetResult(Result.Ok);
            Finish();
        }

        private void HandleSignupFail()
        {
            SetResult(Result.Canceled);
            Finish();
        }
        #endregion
    }
}
