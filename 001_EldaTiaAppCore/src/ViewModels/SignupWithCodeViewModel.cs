/*
 * Completes registration with a code sent earlier. It checks the form locally, asks the server
 * whether the username is free, then registers. Depending on the stored CodIncaricata it then
 * either logs in or shows a notice that ends in the fail callback. Login results come back through
 * OnLoginSuccess and OnLoginOrResetError handlers attached in Activate. Each handler detaches
 * both, so one attempt is reported once. Success and failure are passed to the callbacks in Param
 * when set, otherwise to the public Action fields.
 */
using System;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using static EldaTia.App.Core.Config.LanguageKeys;

namespace EldaTia.App.Core.ViewModels
{
    public class SignupWithCodeViewModel : JustViewModelBase<SignupWithCodeViewModel.Param>
    {
        /// <summary>
        /// Its callbacks take precedence over the view model's own OnSignupSuccess and OnSignupFail
        /// fields in the login handlers.
        /// </summary>
        public class Param : VQMvxParams
        {
            public Param(string codiceEldaTia, Action onSignupSuccess, Action onSignupFail)
            {
                this.CodiceEldaTia = codiceEldaTia;
                this.OnSignupSuccess = onSignupSuccess;
                this.OnSignupFail = onSignupFail;
            }

            public string CodiceEldaTia { get; set; }

            public Action OnSignupSuccess { get; set; }

            public Action OnSignupFail { get; set; }
        }

        public Action OnSignupSuccess;
        public Action OnSignupFail;

        /// <summary>
        /// Localized texts cached by TranslateView. Messages use these copies, so a language change
        /// shows up only after TranslateView runs again.
        /// </summary>
        string msgTitleError,
            msgTitleSuccess,
            msgSuccessCodIncExist,
            msgButtonOk,
            msgTitleAttention,
            msgCodeLenght,
            msgFieldsPasswordWithSpace,
            msgFieldsUsernameWithSpace,
            msgUsernameLenght,
            msgUsernameNotValid,
            msgFieldsPasswordNotCorrect,
            msgFieldsPasswordNotEquals,
            msgFieldsEmpty,
            msgCompletedSuccess,
            msgSuccessLoginFailed;

        IModelsUtilities ModelsUtilities { get; set; }

        public SignupWithCodeViewModel(IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
            // Run in the constructor so the cached messages exist before any validation can
            // report.
            TranslateView();
        }

        public override void TranslateView()
        {
            base.TranslateView();
            msgTitleError = TextSource.GetText("Msg_Title_Error");
            msgTitleSuccess = TextSource.GetText("Msg_Title_Success");
            msgSuccessCodIncExist = TextSource.GetText("Msg_SuccessCodIncExist");
            msgButtonOk = TextSource.GetText("Msg_OkButton");
            msgTitleAttention = TextSource.GetText("Msg_Title_Attention");
            msgCodeLenght = TextSource.GetText("Msg_CodeLenght");
            msgFieldsPasswordWithSpace = TextSource.GetText("Msg_FieldsPasswordWithSpace");
            msgFieldsUsernameWithSpace = TextSource.GetText("Msg_FieldsUsernameWithSpace");
            msgUsernameLenght = TextSource.GetText("Msg_UsernameLenght");
            msgUsernameNotValid = TextSource.GetText("Msg_UsernameNotValid");
            msgFieldsPasswordNotCorrect = TextSource.GetText("Msg_FieldsPasswordNotCorrect");
            msgFieldsPasswordNotEquals = TextSource.GetText("Msg_FieldsPasswordNotEquals");
            msgFieldsEmpty = TextSource.GetText("Msg_FieldsEmpty");
            msgCompletedSuccess = TextSource.GetText("Msg_CompletedSuccess");
            msgSuccessLoginFailed = TextSource.GetText("Msg_SuccessLoginFailed");
        }

        public override void Activate()
        {
            base.Activate();
            // Detaching before attaching keeps one subscription per handler across repeated
            // activation, and it reattaches handlers that detached themselves after an earlier
            // login.
            OnLoginSuccess -= HandleLoginSuccess;
            OnLoginSuccess += HandleLoginSuccess;
            OnLoginOrResetError -= HandleLoginError;
            OnLoginOrResetError += HandleLoginError;
        }

        public async void RegisterButtonPressed(string codRegistrazione, string username, string password, string confirmedPassword, string eldaTiaCode)
        {
            if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
            {
                var passwordHasNoSpace = !password.Contains(" ");
                var userNameHasNoSpace = !username.Contains(" ");
                var userNameValid = ModelsUtilities.CheckUsername(username);
                // Accepts lengths from 8 to 30 inclusive; 7 or 31 characters fail.
                var userNameLength = username.Length >= 8 && !(username.Length > 30);
                var passwordCorrect = ModelsUtilities.CheckPassword(password);
                var passEqual = string.Equals(password, confirmedPassword);
                // The registration code must be exactly 8 characters.
                var codeLenghtOk = !string.IsNullOrEmpty(codRegistrazione) && codRegistrazione.Length == 8;
                if (passwordHasNoSpace && userNameHasNoSpace && codeLenghtOk && userNameLength && passEqual && userNameValid && passwordCorrect)
                {
                    // A non-empty reply is the server's reason the username is not accepted, shown
                    // as is.
                    var check = await AttachLoading(() => AppManager.Instance.WebApiHelper.CheckNomeUtente(username));
                    if (!string.IsNullOrEmpty(check))
                    {
                        OnAlertMessage?.Invoke(msgTitleError, check, MessageType.Error);
                    }
                    else
                    {
                        // A non-empty result is the error text; an empty one means the account was
                        // created.
                        var res = await AttachLoading(() => AppManager.Instance.WebApiHelper.RegistrationWithCodeFunction(username, codRegistrazione, password, confirmedPassword, eldaTiaCode));
                        if (!string.IsNullOrEmpty(res))
                        {
                            OnAlertMessage?.Invoke(msgTitleError, res, MessageType.Error);
                        }
                        else
                        {
                            // Logs in only when no CodIncaricata is stored or it matches the one
                            // saved by SignupViewModel. Otherwise the user sees a notice and
                            // OnSignupFail runs.
                            if (string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.CodIncaricata) ||
                                AppManager.Instance.JustUserPreferences.CodIncaricata == AppManager.Instance.JustUserPreferences.CodIncaricataResetoRegistazione)
                            {
                                await Login(username, password);
                            }
                            else
                            {
                                // Only the field callback is used here, not
                                // Parameters.OnSignupFail.
                                OnDefaultMessage?.Invoke(
                                    msgTitleSuccess,
                                    msgSuccessCodIncExist,
                                    msgButtonOk,
                                    null,
                                    () => { OnSignupFail?.Invoke(); },
                                    null);
                            }

                            // Cleared in both branches after a successful registration. Validation
                            // or server errors keep it for another attempt.
                            AppManager.Instance.JustUserPreferences.CodIncaricataResetoRegistazione = null;
                        }
                    }
                }
                else if (!codeLenghtOk)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgCodeLenght, MessageType.Error);
                }
                else if (!passwordHasNoSpace)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsPasswordWithSpace, MessageType.Error);
                }
                else if (!userNameHasNoSpace)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsUsernameWithSpace, MessageType.Error);
                }
                else if (!userNameLength)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgUsernameLenght, MessageType.Error);
                }
                else if (!userNameValid)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgUsernameNotValid, MessageType.Error);
                }
                else if (!passwordCorrect)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsPasswordNotCorrect, MessageType.Error);
                }
                else if (!passEqual)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsPasswordNotEquals, MessageType.Error);
                }
            }
            else
            {
                // Reached when the username or password is null or empty; the other fields are not
                // checked.
                OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsEmpty, MessageType.Error);
            }
        }

        private void HandleLoginSuccess()
        {
            // Both handlers detach here and in HandleLoginError, so only one outcome is handled
            // per activation.
            OnLoginSuccess -= HandleLoginSuccess;
            OnLoginOrResetError -= HandleLoginError;

            OnDefaultMessage?.Invoke(
                    msgTitleSuccess,
                    msgCompletedSuccess,
                    msgButtonOk,
                    null,
                    () =>
                    {
                        // The Parameters callback wins when set; the field callback is the
                        // fallback.
                        if (Parameters?.OnSignupSuccess != null)
                        {
                            Parameters.OnSignupSuccess();
                        }
                        else
                        {
                            OnSignupSuccess?.Invoke();
                        }
                    },
                    null);
        }

        private void HandleLoginError(string message)
        {
            OnLoginSuccess -= HandleLoginSuccess;
            OnLoginOrResetError -= HandleLoginError;

            OnDefaultMessage?.Invoke(
                    msgTitleError,
                    msgSuccessLoginFailed,
                    msgButtonOk,
                    null,
                    () =>
                    {
                        // ResetPrefs(true) runs before the fail callback, so the callback sees the
                        // preferences already reset.
                        ResetPrefs(true);
                        if (Parameters?.OnSignupFail != null)
                        {
                            Parameters.OnSignupFail();
                        }
                        else
                        {
                            OnSignupFail?.Invoke();
                        }
                    },
                    null);
        }
    }
}
