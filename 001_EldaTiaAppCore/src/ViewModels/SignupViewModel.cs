/*
 * Sends the first registration step: it checks a five-character code and a birth date, calls the
 * server, keeps the upper-cased code in user preferences on success, and hands the server's
 * message to the caller's callback.
 */
using System;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using static EldaTia.App.Core.Config.LanguageKeys;

namespace EldaTia.App.Core.ViewModels
{
    public class SignupViewModel : JustViewModelBase<SignupViewModel.Param>
    {

        public SignupViewModel()
        {
        }
        public async void HandleSendCodeRequestButtonPressed(string codInc, DateTime? birthDate, Action<string> SuccessCallback)
        {
            // Requires exactly 5 characters and a birth date. A missing date also shows the
            // code-length message.
            if (!string.IsNullOrEmpty(codInc) && codInc.Length == 5 && birthDate.HasValue)
            {
                codInc = codInc.ToUpper();
                var requestRes = await AttachLoading(() => AppManager.Instance.WebApiHelper.RegistrationFunction(codInc, birthDate.Value));

                // An empty Item1 means success. Otherwise Item1 is the error text shown to the
                // user.
                if (string.IsNullOrEmpty(requestRes.Item1))
                {
                    // Kept so SignupWithCodeViewModel can compare it with the stored CodIncaricata
                    // before logging in automatically.
                    AppManager.Instance.JustUserPreferences.CodIncaricataResetoRegistazione = codInc;
                    SuccessCallback?.Invoke(requestRes.Item2);
                }
                else
                {
                    CallErrorMessage(requestRes.Item1);
                }
            }
            else
            {
                CallErrorMessage(TextSource.GetText("Msg_CodeLenght"));
            }
        }

        private void CallErrorMessage(string error_text)
        {
            OnAlertMessage?.Invoke(TextSource.GetText("Msg_Title_Attention") , error_text, MessageType.Error);
        }


        public class Param : VQMvxParams
        {
            public Action<string> OnSignupSuccess { get; set; }

            public Param(Action<string> onSignupSuccess)
            {
                OnSignupSuccess = onSignupSuccess;
            }
        }
    }
}
