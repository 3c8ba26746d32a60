/*
 * Opens the local data context when constructed, records that the migration is ok and sends each
 * init error to analytics. Activation points the web API helper at the configured server. Login
 * runs only when both fields are non-empty. A separate method navigates to code-based signup.
 */
using System;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.Localization;
using MvvmCross.Commands;
using AnalyticsTrack.SDK.Enums;
using Microsoft.Maui.Devices;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Config;

namespace EldaTia.App.Core.ViewModels
{
    public class LoginViewModel : JustViewModelBase
    {
        public IJustUserPreferences UserPrefsJust { get; private set; }

        public LoginViewModel(IFileService iFileHelper, IJustUserPreferences iUserPrefs)
        {
            UserPrefsJust = iUserPrefs;

            // A null IsNotFirstInstallation counts as false, the same as a first install.
            ApplicationDataContext.Init((UserPrefsJust.IsNotFirstInstallation.HasValue) ? UserPrefsJust.IsNotFirstInstallation.Value : false);
            // Set right after Init returns, before the errors are read.
            UserPrefsJust.DbMigrationOk = true;

            foreach (var error in ApplicationDataContext.Instance.GetErrors())
            {
                // Each error is tracked at verbose level, with class and method names joined by a
                // space as its location.
                Utilities.Analytics.Track(error.Message, error.ClassName + " " + error.MethodName, error.StackTrace, AnalyticsLevels.verbose);
            }
        }

        public override void Activate()
        {
            base.Activate();
            // Runs on every activation, not only the first, so the base URL is set again each time
            // the view returns.
            AppManager.Instance.WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
        }

        public void HandleLoginButtonPressed(string username, string password)
        {
            // Either field null or empty shows the alert and skips Login. Whitespace-only values
            // still go through.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                base.OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.LoginViewModel_UsernameOrPasswordNotValid, Config.LanguageKeys.MessageType.Error);
                return;
            }
            InvokeOnMainThread(async () => await Login(username, password), true);
        }

        public void GoToSignupWithCode(string message, Action onSignupSuccess, Action onSignupFail)
        {
            // The success and failure callbacks go unchanged into the Param for the signup view
            // model.
            var messageParams = new SignupWithCodeViewModel.Param(message, onSignupSuccess, onSignupFail);
            ShowViewModel<SignupWithCodeViewModel, SignupWithCodeViewModel.Param>(messageParams);
        }
    }
}
