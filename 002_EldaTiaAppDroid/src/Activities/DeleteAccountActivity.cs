/*
 * Lets the user delete their account after a confirmation dialog. OnCreate inflates the settings
 * layout into the base frame, then finds the views, sets their texts and attaches handlers, in
 * that order because the last two steps use the found views. When the view model reports that the
 * app must restart, every activity of the task is closed and the process ends.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using static Java.Util.Jar.Attributes;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "DeleteAccountActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DeleteAccountActivity : BasePageActivity<DeleteAccountViewModel>
    {
        private TextView txtDeleteDescription;
        
        private Button btnDelete;

        protected override void OnCreate(Bundle savedInstanceState)
        {
                            base.OnCreate(savedInstanceState);
            LayoutInflater.Inflate(Resource.Layout.activity_settings_cancellaAccount, frameLayout);
            InitializeUI();
            TranslateView();
            SetEvents();
        }

        private void SetEvents()
        {
            btnDelete.Click += (a, c) =>
            {
                // Deletion runs only from the dialog's confirm action; the cancel button is given
                // no action.
                ViewModel.OnDefaultMessage.Invoke(GetString(Resource.String.deactiveModalTitle), GetString(Resource.String.deactiveModalMessage), GetString(Resource.String.deactiveModalOk), GetString(Resource.String.deactiveModalCancel),
                    () =>
                    {
                        ViewModel.DeleteAccount();
                    }, null);
            };

            ViewModel.OnRestartApp += () =>
            {
                RunOnUiThread(() =>
                {
                    // FinishAffinity closes this activity and those below it in the task, and the
                    // process is then killed so the next launch starts afresh.
                    FinishAffinity();
                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                });
            };
        }

        private void InitializeUI()
        {
            txtDeleteDescription = FindViewById<TextView>(Resource.Id.tv_settings_deleteAccount_description);
            btnDelete = FindViewById<Button>(Resource.Id.btn_activityCancellaAccount);
        }

        /// <summary>
        /// base.TranslateView runs first, so these page-specific strings are the ones left on
        /// screen.
        /// </summary>
        public override void TranslateView()
        {
            base.TranslateView();

            titleToolbar.Text = GetString(Resource.String.settingsDeleteAccountModuleTile);
            txtDeleteDescription.Text = GetString(Resource.String.settingsDeleteAccountDescription);
            btnDelete.Text = GetString(Resource.String.labelCancella);
        }
    }
}
