/*
 * Registers event participants from scanned QR codes, in one of two modes picked by
 * Parameters.ScanMode. In SINGLE mode a "company;eventGuid" code is split and checked against the
 * logged-in company, and the participant is keyed by the user's own CodIncaricata. In the other
 * mode the first five characters of the scanned text become COD_INC, and the company and event
 * come from Parameters, with scans throttled by a 3000 ms window. Both paths go through
 * CheckPartecipantSaved and then SavePartecipant, which reports back through the public Action
 * fields. In the non-single mode it also refreshes the event timer whose expiry closes the view.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using MvvmCross.Navigation;
using static EldaTia.App.Core.Config.LanguageKeys;
using static EldaTia.App.Core.Config.StaticConf;

namespace EldaTia.App.Core.ViewModels
{
    public class ScannerQRViewModel : JustLocationViewModelBase<ScannerQRViewModel.Param>
    {
        public Action<string> OnTimerChanged;
        /// <summary>
        /// OnErrorCodeNotValid, OnErrorTragetNotRecognized, OnPartecipatAlreadyExist,
        /// OnRegistrationSuccess and OnCheckTimer are called directly, not through ?.Invoke, so the
        /// view must assign them before any scan result is handled.
        /// </summary>
        public Action OnErrorCodeNotValid;
        public Action OnErrorTragetNotRecognized;
        public Action OnPartecipatAlreadyExist;
        public Action<EventoPartecipanti> OnRegistrationSuccess;
        public Action OnCheckTimer;

        IModelsUtilities _modelUtilities;
        public IModelsUtilities ModelsUtilities { get { return _modelUtilities; } private set { _modelUtilities = value; } }

        string _timerCountDownString;
        /// <summary>
        /// Created once in the constructor and published through the messenger each time
        /// UpdateTimer finds the countdown has reached the timeout text.
        /// </summary>
        MultipleScanTimeout _multipleScanTimeout;

        /// <summary>
        /// Milliseconds since DateTime.MinValue of the last scan accepted by IsScannerAvailable;
        /// Activate resets it to 0.
        /// </summary>
        double LastScanTime { get; set; }
        /// <summary>
        /// Besides naming the mode, this chooses where NOME comes from in CreatePartecipant and
        /// whether SavePartecipant refreshes the timer.
        /// </summary>
        public bool IsScanAutobeep => Parameters.ScanMode == ScanQRMode.SINGLE;

        public class Param : VQMvxParams
        {
            public string CodAzi { get; set; } = string.Empty;

            public Guid CodEvento { get; set; } = Guid.Empty;

            public ScanQRMode ScanMode { get; set; }

            /// <summary>
            /// Nullable. UpdateTimerModel replaces it from GetEventTimer, and UpdateTimer passes it
            /// with DurataTimer to UpdateTimerText.
            /// </summary>
            public DateTime? TimerModel { get; set; }

            public int DurataTimer { get; set; }

            public Param(string codAzi, Guid codEvento, ScanQRMode scanMode, DateTime? timerModel, int durataTimer)
            {
                CodAzi = codAzi;
                CodEvento = codEvento;
                ScanMode = scanMode;
                TimerModel = timerModel;
                DurataTimer = durataTimer;
            }
        }

        public ScannerQRViewModel(IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
            _multipleScanTimeout = new MultipleScanTimeout(this);
        }

        public async Task GetCurrentPosition()
        {
            await InvokeOnMainThreadAsync(async () => { await GetCurrentLocationWithCheckGpsAsync();
            }, true);
        }

        public override void Activate()
        {
            base.Activate();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
            // With 0 stored, the first scan after activation always clears the 3000 ms gap in
            // IsScannerAvailable.
            LastScanTime = 0;
            _timerCountDownString = string.Empty;
        }

        public bool IsScannerAvailable()
        {
            bool ret = false;
            // Only accepted scans update LastScanTime, so the window counts from the last accepted
            // scan. Example: a scan accepted at T, one at T+2000 rejected, one at T+3001 accepted.
            if ((DateTime.Now - DateTime.MinValue).TotalMilliseconds - LastScanTime > 3000)
            {
                LastScanTime = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                ret = true;
            }
            return ret;
        }

        public void UpdateTimer()
        {
            // Expiry is detected by text: UpdateTimerText is handed the localized timeout message,
            // and the result is compared with that same string below.
            _timerCountDownString = ModelsUtilities.UpdateTimerText(Parameters.DurataTimer, Parameters.TimerModel, TextSource.GetText("LblCountDown"), TextSource.GetText("BeepateTimeoutEventMessage"));
            OnTimerChanged?.Invoke(_timerCountDownString);

            if (_timerCountDownString.Equals(TextSource.GetText("BeepateTimeoutEventMessage")))
            {
                // On expiry the view is closed, and the shared MultipleScanTimeout message is
                // published for other subscribers.
                OnCloseActivityInvoke?.Invoke();
                MessengerInstance.Publish(_multipleScanTimeout);
            }
        }

        public void UpdateTimerModel()
        {
            Parameters.TimerModel = ModelsUtilities.GetEventTimer(Parameters.CodAzi, Parameters.CodEvento);
        }

        public void GoBack()
        {
            CloseViewModel();
        }

        public void NotifyQRCodeRead(string codAzi, Guid? codEvento, string title, string message, MessageType messageType)
        {
            // A null or empty message publishes nothing, so callers can pass an empty message to
            // skip the notification.
            if (!string.IsNullOrEmpty(message))
            {
                MessengerInstance.Publish(new SingleScanTimeout(this, codAzi, codEvento, title, message, messageType));
            }
        }

        public string TruncateQrCode(string value)
        {
            return StringHelper.Truncate(value, 50);
        }

        public void HandleScanSingleResult(string qrCodeScanned)
        {
            if (qrCodeScanned != null)
            {
                // A SINGLE-mode code must split into exactly two parts on ';'. Example:
                // "ABC;<guid>" gives ["ABC", "<guid>"]. One part or three parts raise
                // OnErrorCodeNotValid, while a second part that is not a GUID, or an empty first
                // part, returns with no callback.
                var codeSplitted = qrCodeScanned.Split(';');
                if (codeSplitted.Length == 2)
                {
                    // Returns early, having already raised OnErrorCodeNotValid, when the first
                    // part is non-empty and does not contain the logged-in CodAzienda.
                    if (!CheckCodeAutoregistrazioneValid(codeSplitted)) return;

                    if (Guid.TryParse(codeSplitted[1], out Guid guid) && !string.IsNullOrEmpty(codeSplitted[0]))
                    {
                        // Here the participant code is the logged-in user's, upper-cased, not a
                        // value read from the QR code.
                        var codInc = AppManager.Instance.SyncPropertiesJust.CodIncaricata.ToUpper();
                        if (!CheckPartecipantSaved(codeSplitted[0], guid, codInc))
                        {
                            SavePartecipant(codeSplitted[0], guid, qrCodeScanned, codInc);
                        }
                    }
                }
                else
                {
                    OnErrorCodeNotValid();
                }
            }
        }

        public void HandleScanContinuouslyResult(string qrCodeScanned)
        {
            // Scans inside the 3000 ms window are dropped silently, with no callback.
            if (IsScannerAvailable())
            {
                // CheckCodeTesserinoValid raises OnErrorCodeNotValid itself before this returns.
                if (!CheckCodeTesserinoValid(qrCodeScanned)) return;

                var qrCode = string.Empty;
                try
                {
                    qrCode = TruncateQrCode(qrCodeScanned);
                    // Taken from the truncated code. A code shorter than five characters makes
                    // Substring throw; the catch below only sends an Analytics entry, and no view
                    // callback fires.
                    var codInc = qrCode.Substring(0, 5);

                    var codAzi = Parameters.CodAzi;
                    var guidEvento = Parameters.CodEvento;
                    if (!CheckPartecipantSaved(codAzi, guidEvento, codInc))
                    {
                        SavePartecipant(codAzi, guidEvento, qrCode, !string.IsNullOrEmpty(codInc) ? codInc.ToUpper() : codInc);
                    }
                }
                catch (Exception ex)
                {
                    Analytics.Track($"qrCodeRead: {qrCode} | qrCodeScanned: {qrCodeScanned} | e.Message: {ex.Message}", ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
        }

        bool CheckCodeAutoregistrazioneValid(string[] codes)
        {
            // A substring test: the first part passes if the company code appears anywhere inside
            // it.
            if (!string.IsNullOrEmpty(codes[0]) && !codes[0].Contains(AppManager.Instance.SyncPropertiesJust.CodAzienda))
            {
                OnErrorCodeNotValid();
                return false;
            }
            return true;
        }

        bool CheckCodeTesserinoValid(string qrCodeScanned)
        {
            // Rejects the scan when the text contains the logged-in CodAzienda; text without it
            // passes.
            if (!string.IsNullOrEmpty(qrCodeScanned) && qrCodeScanned.Contains(AppManager.Instance.SyncPropertiesJust.CodAzienda))
            {
                OnErrorCodeNotValid();
                return false;
            }
            return true;
        }

        void SavePartecipant(string codAzi, Guid guidEvento, string qrCodeScanned, string codInc)
        {
            var Partecipant = CreatePartecipant(codAzi, guidEvento, qrCodeScanned, codInc);
            var res = 0;
            try
            {
                // The repository result decides the outcome below: a value above 0 counts as
                // success.
                res = DBRepository.DBEventoPartecipantiRepo.SaveItem(Partecipant);
                // When IsIncaricataOCapogruppo is false, the event row is set to not synced after
                // the save. This needs COD_EVENTO to have a value, which CreatePartecipant always
                // assigns.
                if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
                {
                    DBRepository.DBEventoRepo.UpdateCustomIsSyncItem(Partecipant.COD_AZI, Partecipant.COD_EVENTO.Value, false);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the save or the sync-flag update lands here and ends in
                // OnErrorTragetNotRecognized.
                res = -1;
            }

            // In the non-single mode the timer is refreshed and checked whether or not the save
            // succeeded, and this happens before the success or error callback.
            if (!IsScanAutobeep)
            {
                UpdateTimerModel();
                OnCheckTimer();
            }

            if (res > 0)
            {
                OnRegistrationSuccess(Partecipant);
            }
            else
            {
                OnErrorTragetNotRecognized();
            }
        }

        EventoPartecipanti CreatePartecipant(string codAzi, Guid guidEvento, string qrCodeScanned, string codInc)
        {
            var Partecipant = new EventoPartecipanti();
            Partecipant.COD_AZI = codAzi;
            Partecipant.COD_EVENTO = guidEvento;
            Partecipant.BARCODE_LETTO = qrCodeScanned;
            Partecipant.COD_INC = codInc;
            // In the non-single mode NOME is everything from index 9 on, and only when the code is
            // longer than 10 characters. Example: a 12-character code gives its last 3 characters;
            // a 10-character code gives "".
            Partecipant.NOME = IsScanAutobeep ? AppManager.Instance.SyncPropertiesJust.Name : qrCodeScanned.Length > 10 ? qrCodeScanned.Substring(9) : string.Empty;
            Partecipant.CREATO_IL = DateTime.Now;
            try
            {
                // Any exception while reading CurrentLocation leaves both coordinates at 0.0, so a
                // participant is still created without a position.
                Partecipant.ULTIMA_LATITUDINE = CurrentLocation.Latitude;
                Partecipant.ULTIMA_LONGITUDINE = CurrentLocation.Longitude;
            }
            catch (Exception ex)
            {
                Partecipant.ULTIMA_LATITUDINE = 0.0;
                Partecipant.ULTIMA_LONGITUDINE = 0.0;
            }
            return Partecipant;
        }

        /// <summary>
        /// Raises OnPartecipatAlreadyExist when it returns true, so callers skip saving without
        /// showing a message of their own. COD_INC is compared with ==, which is case-sensitive.
        /// </summary>
        bool CheckPartecipantSaved(string codAzi, Guid guidEvento, string codInc)
        {
            // The query already filters by company, code and event; the loop checks the same
            // fields against the code being registered.
            var participants = DBRepository.DBEventoPartecipantiRepo.GetItems().Where(p => (p.COD_AZI == codAzi && p.COD_INC == codInc && p.COD_EVENTO == guidEvento));
            var esito = false;
            foreach (var item in participants)
            {
                if (item.COD_INC == codInc && item.COD_AZI == codAzi && item.COD_EVENTO == guidEvento)
                {
                    esito = true;
                    break;
                }
            }
            if (esito)
            {
                OnPartecipatAlreadyExist();
            }
            return esito;
        }
    }
}
