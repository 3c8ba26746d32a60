/*
 * Checks a reset request made of a five-character code and a birth date, then sends it to the web
 * API. On success it stores the code and date in user preferences for the next reset step and
 * calls the caller's success callback. On failure it shows an alert with the server's error text.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Localization;
using System;
namespace EldaTia.App.Core.ViewModels
{
    public class ResetPasswordViewModel : JustViewModelBase
    {
        public ResetPasswordViewModel()
        {
        }

        #region Public

        public void HandleResetPasswordButtonPressed(string codInc, DateTime? dataNascita, Action resetSuccessCallback)
        {
            // Rejects an empty code, any length other than 5, or a missing date with one alert,
            // without calling the server.
            if (string.IsNullOrEmpty(codInc) || codInc.Length != 5 || !dataNascita.HasValue)
            {
                OnAlertMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, 
                    AppResources.ResetPasswordViewModel_fieldsNotOk, LanguageKeys.MessageType.Error);
                return;
            }

            var correctDate = dataNascita.Value;
            // Drops the time part so the date is sent as midnight, e.g. 1990-05-17 14:30 is sent
            // as "1990-05-17 00:00:00".
            correctDate = new DateTime(correctDate.Year, correctDate.Month, correctDate.Day, 0, 0, 0);
            
            // The code is upper-cased, so the value later stored in preferences is upper case too.
            SendRequestPasswordReset(codInc.ToUpper(), correctDate.ToString("yyyy-MM-dd HH:mm:ss"), resetSuccessCallback);
          
        }
        #endregion



        #region Private
        /// <summary>
        /// An empty error string means success; the stored code, date and ResetCodeActiveExist flag
        /// are read and cleared by ResetPasswordWithCodeViewModel in the second step.
        /// </summary>
        private async void SendRequestPasswordReset(string codInc, string dataNascita, Action SuccessCallback)
        {
            var errorMessage = await AttachLoading(() => AppManager.Instance.WebApiHelper.ResetPasswordUsername(codInc, dataNascita));
            if (string.IsNullOrEmpty(errorMessage))
            {
                AppManager.Instance.JustUserPreferences.CodIncaricataResetoRegistazione = codInc;
                AppManager.Instance.JustUserPreferences.DataNascitaIncaricataReset = dataNascita;
                AppManager.Instance.JustUserPreferences.ResetCodeActiveExist = true;
                SuccessCallback?.Invoke();

            }
            else
            {
                var titolo = TextSource.GetText("Msg_Title_Attention");
                OnAlertMessage?.Invoke(titolo, errorMessage, Config.LanguageKeys.MessageType.Error);
            }
        }
        #endregion
    }
}
