/*
 * Completes a password reset using a reset code plus the code and birth date stored by the first
 * reset step, then logs in with the new password. Input is checked locally first, with one alert
 * for the first failed check, and only a valid request goes to ResetPasswordCodReset. The handlers
 * for OnLoginSuccess and OnLoginOrResetError unsubscribe themselves and report to the view through
 * OnResetSuccess or OnResetFail after the user dismisses a message. The localized texts are loaded
 * by TranslateView in the constructor.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using System;
using System.Linq;

namespace EldaTia.App.Core.ViewModels
{
    public class ResetPasswordWithCodeViewModel : JustViewModelBase
    {
        #region private
        /// <summary>
        /// Raised after the success message is dismissed, once both the reset and the login have
        /// worked.
        /// </summary>
        public Action OnResetSuccess;
        /// <summary>
        /// Raised when the flow ends without a new login: on an expired or failed code, on a login
        /// error, or when a different user code is already stored.
        /// </summary>
        public Action OnResetFail;

        private  IModelsUtilities _modelsUtilities;
        private IModelsUtilities ModelsUtilities
        {
            get { return _modelsUtilities; }
            set { _modelsUtilities = value; }
        }


        /// <summary>
        /// Localized texts cached by TranslateView; errorResetFailed and resetCodeScaduto are also
        /// compared with the server message to choose the dialog branch.
        /// </summary>
        private string msgTitleAttention;
        private string msgTitleError;
        private string msgFieldsEmpty;
        private string msgFieldsPasswordWithSpace;
        private string msgFieldsPasswordNotCorrect;
        private string msgFieldsPasswordNotEquals;
        private string msgResetCodeLenght;
        private string msgTitleSuccess;
        private string msgSuccessCodIncExist;
        private string msgOkButton;
        private string errorResetFailed;
        private string resetCodeScaduto;
        private string passwordUpdatedSuccess;
        private string passwordUpdatedLoginFailed;


        #endregion


        #region constructor

        public ResetPasswordWithCodeViewModel(IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
            // A null argument falls back to the default ModelsUtilities implementation.
            if(ModelsUtilities == null)
            {
                ModelsUtilities = new Utilities.ModelsUtilities();
            }

            // Handlers are subscribed here and again in Activate, which removes each one first so
            // it is not added twice.
            OnLoginSuccess += HandleLoginSuccess;
            OnLoginOrResetError += HandleLoginError;

            TranslateView();
        }

        #endregion


        #region public

        public override void TranslateView()
        {
            base.TranslateView();
            msgTitleAttention = TextSource.GetText("Msg_Title_Attention");
            msgTitleError = TextSource.GetText("Msg_Title_Error");
            msgFieldsEmpty = TextSource.GetText("Msg_FieldsEmpty");
            msgFieldsPasswordWithSpace = TextSource.GetText("Msg_FieldsPasswordWithSpace");
            msgFieldsPasswordNotCorrect = TextSource.GetText("Msg_FieldsPasswordNotCorrect");
            msgFieldsPasswordNotEquals = TextSource.GetText("Msg_FieldsPasswordNotEquals");
            msgResetCodeLenght = TextSource.GetText("Msg_ResetCodeLenght");
            msgTitleSuccess = TextSource.GetText("Msg_Title_Success");
            msgSuccessCodIncExist = TextSource.GetText("Msg_SuccessCodIncExist");
            msgOkButton = TextSource.GetText("Msg_OkButton");
            errorResetFailed = TextSource.GetText("ErrorResetFailed");
            resetCodeScaduto = TextSource.GetText("ResetCodeScaduto");
            passwordUpdatedSuccess = TextSource.GetText("PasswordUpdatedSuccess");
            passwordUpdatedLoginFailed = TextSource.GetText("PasswordUpdatedLoginFailed");
        }
        public override void Activate()
        {
            base.Activate();

            // Re-subscribes because both handlers remove themselves after either one fires.
            OnLoginSuccess -= HandleLoginSuccess;
            OnLoginSuccess += HandleLoginSuccess;

            OnLoginOrResetError -= HandleLoginError;
            OnLoginOrResetError += HandleLoginError;
        }



        public async void HandleResetButtonPressed(string resetCode, string password, string confirmedPassword)
        {
            // If any field is empty, only the empty-fields alert is shown.
            if (!string.IsNullOrEmpty(resetCode) && !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(confirmedPassword))
            {
                var hasNoSpaces = !password.Contains(" ");
                var isPasswordCorrect = ModelsUtilities.CheckPassword(password);
                var arePasswordsEquals = string.Equals(password, confirmedPassword);
                // Codes of 4 to 8 characters are accepted, e.g. "12345" passes and "123" fails.
                var isCorrectResetCode = resetCode.Length >= 4 && resetCode.Length <= 8;

                // When several checks fail, only the first one is reported, in the order: spaces,
                // password rule, match, code length.
                if (hasNoSpaces && arePasswordsEquals && isPasswordCorrect && isCorrectResetCode)
                {
                    var result = await AttachLoading(() => AppManager.Instance.WebApiHelper.ResetPasswordCodReset(
                        AppManager.Instance.JustUserPreferences.CodIncaricataResetoRegistazione,
                        AppManager.Instance.JustUserPreferences.DataNascitaIncaricataReset, resetCode, password, confirmedPassword));

                    var resetSuccess = result.Item1;
                    var message = result.Item2;

                    if (resetSuccess)
                    {
                        // Logs in only when no user code is stored or the stored code equals the
                        // one being reset; otherwise the user is told another account exists and
                        // the flow ends through OnResetFail.
                        if (string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.CodIncaricata) || AppManager.Instance.JustUserPreferences.CodIncaricata == AppManager.Instance.JustUserPreferences.CodIncaricataResetoRegistazione)
                        {
                            await Login(message, password);
                        }
                        else
                        {
                            OnDefaultMessage?.Invoke(msgTitleSuccess, msgSuccessCodIncExist, msgOkButton,
                                null, () => { OnResetFail?.Invoke(); });

                        }
                        // The reset preferences are cleared once the reset itself succeeded, on
                        // either login path.
                        AppManager.Instance.JustUserPreferences.ResetCodeActiveExist = false;
                        AppManager.Instance.JustUserPreferences.CodIncaricataResetoRegistazione = null;
                    }
                    else if (message == errorResetFailed || message == resetCodeScaduto)
                    {
                        OnDefaultMessage?.Invoke(msgTitleError, message, msgOkButton, null, () =>
                       {
                           AppManager.Instance.JustUserPreferences.ResetCodeActiveExist = false;
                           OnResetFail?.Invoke();
                       });
                    }
                    else
                    {
                        OnAlertMessage?.Invoke(msgTitleError, message, Config.LanguageKeys.MessageType.Error);
                    }
                }
                else if (!hasNoSpaces)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsPasswordWithSpace, Config.LanguageKeys.MessageType.Error);
                }
                else if (!isPasswordCorrect)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsPasswordNotCorrect, Config.LanguageKeys.MessageType.Error);
                }
                else if (!arePasswordsEquals)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsPasswordNotEquals, Config.LanguageKeys.MessageType.Error);
                }
                else if (!isCorrectResetCode)
                {
                    OnAlertMessage?.Invoke(msgTitleAttention, msgResetCodeLenght, Config.LanguageKeys.MessageType.Error);
                }

            }
            else
            {
                OnAlertMessage?.Invoke(msgTitleAttention, msgFieldsEmpty, Config.LanguageKeys.MessageType.Error);
            }
        }
        #endregion

        #region private
        private void HandleLoginSuccess()
        {
            // Both handlers are removed so later login events do not show this message again;
            // Activate adds them back.
            OnLoginSuccess -= HandleLoginSuccess;
            OnLoginOrResetError -= HandleLoginError;

            OnDefaultMessage?.Invoke(msgTitleSuccess, passwordUpdatedSuccess, msgOkButton, null, () =>
              {
                  OnResetSuccess?.Invoke();
              });

        }

        private void HandleLoginError(string message)
        {
            OnLoginSuccess -= HandleLoginSuccess;
            OnLoginOrResetError -= HandleLoginError;

            OnDefaultMessage?.Invoke(msgTitleError, passwordUpdatedLoginFailed, msgOkButton, null, () =>
            {
                ResetPrefs(true);
                OnResetFail?.Invoke();
            });
        }
        #endregion
    }
}
