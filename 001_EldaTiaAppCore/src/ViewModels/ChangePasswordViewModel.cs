/*
 * Validates a new password, sends the change to the web API, and then logs in again with the new
 * password. The outcome of that login decides the final message. Username and old password come
 * from Param, and Init turns null values into empty strings so that the checks treat them as
 * missing. Activate hooks the base login events; each handler calls Dispose first, which unhooks
 * them, before showing its dialog. IsNavigationActive decides whether the page closes itself or
 * reports back through OnChangeSuccess or OnChangeFail.
 */
using System;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using static EldaTia.App.Core.Localization.AppResources;
using Exception = System.Exception;

namespace EldaTia.App.Core.ViewModels
{
    public class ChangePasswordViewModel : JustViewModelBase<ChangePasswordViewModel.Param>
    {
        /// <summary>
        /// Injected helper. This class uses it only for CheckPassword.
        /// </summary>
        private IModelsUtilities _modelsUtilities;

        private IModelsUtilities ModelsUtilities
        {
            get => this._modelsUtilities;
            set => this._modelsUtilities = value;
        }

        /// <summary>
        /// Raised instead of closing the page when the page was not opened by navigation.
        /// </summary>
        public Action OnChangeSuccess;
        public Action OnChangeFail;

        /// <summary>
        /// Localized texts filled in by TranslateView, which the constructor calls.
        /// </summary>
        private string msg_TitleError;
        private string msg_TitleAttention;
        private string msg_FieldsPasswordWithSpace;
        private string msg_FieldsPasswordNotCorrect;
        private string msg_FieldsPasswordNotEquals;
        private string msg_FieldsNotOk;

        private string msg_Title_Success;
        private string msg_OkButton;
        private string msg_PasswordUpdatedSuccess;
        private string msg_PasswordUpdatedLoginFailed;

        public ChangePasswordViewModel(IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
            TranslateView();
        }

        public override void TranslateView()
        {
            base.TranslateView();
            msg_TitleError                 = TextSource.GetText("Msg_Title_Error");
            msg_TitleAttention             = TextSource.GetText("Msg_Title_Attention");
            msg_FieldsPasswordWithSpace    = TextSource.GetText("Msg_FieldsPasswordWithSpace");
            msg_FieldsPasswordNotCorrect   = TextSource.GetText("Msg_FieldsPasswordNotCorrect");
            msg_FieldsPasswordNotEquals    = TextSource.GetText("Msg_FieldsPasswordNotEquals");
            msg_FieldsNotOk                = TextSource.GetText("Msg_FieldsNotOk");
            msg_Title_Success              = TextSource.GetText("Msg_Title_Success");
            msg_OkButton                   = TextSource.GetText("Msg_OkButton");
            msg_PasswordUpdatedSuccess     = TextSource.GetText("Msg_PasswordUpdatedSuccess");
            msg_PasswordUpdatedLoginFailed = TextSource.GetText("Msg_PasswordUpdatedLoginFailed");
        }

        /// <summary>
        /// Works on Parameters rather than on the argument. Prepare assigns Parameters before it
        /// calls Init.
        /// </summary>
        protected override void Init(Param parameter)
        {
            // Turning null into empty lets the IsNullOrEmpty checks below report missing fields.
            Parameters.Username = Parameters.Username != null
                ? Parameters.Username
                : string.Empty;

            Parameters.OldPassword = Parameters.OldPassword != null
                ? Parameters.OldPassword
                : string.Empty;
        }

        public override void Activate()
        {
            base.Activate();
            // Must be matched by Dispose, which removes both handlers. Otherwise a second Activate
            // would handle each login result twice.
            OnLoginSuccess += HandleLoginSuccess;
            OnLoginOrResetError += HandleLoginError;
        }

        public override void Dispose()
        {
            base.Dispose();
            OnLoginSuccess -= HandleLoginSuccess;
            OnLoginOrResetError -= HandleLoginError;
        }

        public async Task HandleChangeButtonPressed(string password, string confirmedPassword)
        {
            // All four values must be non-empty. If any is missing, the generic fields message is
            // shown and nothing is sent.
            if (!string.IsNullOrEmpty(Parameters.Username)
                && !string.IsNullOrEmpty(Parameters.OldPassword)
                && !string.IsNullOrEmpty(password)
                && !string.IsNullOrEmpty(confirmedPassword))
            {
                // Only the space character is checked; other whitespace passes this test.
                var passWithoutWhiteSpace = !password.Contains(" ");
                var correctPw             = ModelsUtilities.CheckPassword(password);
                var equalsPw              = string.Equals(password, confirmedPassword);

                // Only the first failed check is reported, in this order: space, then password
                // rule, then mismatch. For example, "a b" confirmed as "ab" shows only the space
                // message.
                if (passWithoutWhiteSpace
                    && equalsPw
                    && correctPw)
                {
                    // A null or empty errMsg means the server accepted the change. Any other text
                    // is shown as the error.
                    string errMsg = await AttachLoading(() => AppManager.Instance.WebApiHelper.ChangePassword(Parameters.Username,
                        Parameters.OldPassword,
                        password,
                        confirmedPassword));

                    if (string.IsNullOrEmpty(errMsg))
                    {
                        // The login result is not read here. It arrives through OnLoginSuccess or
                        // OnLoginOrResetError, which the handlers below deal with.
                        await Login(Parameters.Username, password);
                    }
                    else
                    {
                        OnAlertMessage?.Invoke(msg_TitleError, errMsg, LanguageKeys.MessageType.Error);
                    }
                }
                else if (!passWithoutWhiteSpace)
                {
                    OnAlertMessage?.Invoke(msg_TitleAttention, msg_FieldsPasswordWithSpace, LanguageKeys.MessageType.Error);
                }
                else if (!correctPw)
                {
                    OnAlertMessage?.Invoke(msg_TitleAttention, msg_FieldsPasswordNotCorrect, LanguageKeys.MessageType.Error);
                }
                else if (!equalsPw)
                {
                    OnAlertMessage?.Invoke(msg_TitleAttention, msg_FieldsPasswordNotEquals, LanguageKeys.MessageType.Error);
                }
            }
            else
            {
                OnAlertMessage?.Invoke(msg_TitleAttention, msg_FieldsNotOk, LanguageKeys.MessageType.Error);
            }
        }

        public void GoBack()
        {
            Close(this);
        }

        private void HandleLoginSuccess()
        {
            // Unhooks both login handlers first, so this result is handled exactly once.
            Dispose();
            OnDefaultMessage?.Invoke(msg_Title_Success, msg_PasswordUpdatedSuccess, msg_OkButton, resultAction: () =>
            {
                if (Parameters.IsNavigationActive)
                {
                    // The flag is cleared before GoBack, so the dialog callback can close the page
                    // only once.
                    Parameters.IsNavigationActive = false;
                    GoBack();
                }
                else
                {
                    OnChangeSuccess?.Invoke();
                }
            });
        }

        private void HandleLoginError(string message)
        {
            Dispose();
            OnDefaultMessage?.Invoke(msg_TitleError, msg_PasswordUpdatedLoginFailed, msg_OkButton, resultAction: () =>
            {
                if (Parameters.IsNavigationActive)
                {
                    Parameters.IsNavigationActive = false;
                    // When the page was reached by navigation, a failed re-login logs the user out
                    // and closes the page. Otherwise preferences are reset and the view is told
                    // through OnChangeFail.
                    Logout(true);
                    GoBack();
                }
                else
                {
                    ResetPrefs(true);
                    OnChangeFail?.Invoke();
                }
            });
        }

        /// <summary>
        /// Navigation parameter carrying the account data and whether the page was pushed by
        /// navigation.
        /// </summary>
        public class Param : VQMvxParams
        {
            public Param(string username, string oldPassword, bool isNavigationActive)
            {
                Username           = username;
                OldPassword        = oldPassword;
                IsNavigationActive = isNavigationActive;
            }

            public string Username           { get; set; }
            public string OldPassword        { get; set; }
            public bool   IsNavigationActive { get; set; }
        }
    }
}
