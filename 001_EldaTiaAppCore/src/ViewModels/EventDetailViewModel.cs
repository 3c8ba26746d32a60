/*
 * Drives the detail page for one event in one of two modes, chosen by whether
 * Parameters.InvitiAdEventoItem is set. With no invitation item, the event, its hotel, its type
 * and its participants are read from the local repositories, and a countdown decides whether
 * scanning is still allowed. With an invitation item, the page only shows fields copied from that
 * item and sends the user's response. Activate loads the first data and starts a background
 * participant list load. Refresh and ReInit rebuild the derived state, and the view is told about
 * changes through the public Action callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Utilities;
using static EldaTia.App.Core.Config.StaticConf;
using static EldaTia.App.Core.Config.LanguageKeys;
using MvvmCross.Plugin.Messenger;
using EldaTia.App.Core.Interfaces;
using Microsoft.Maui.Devices;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Page view model whose Parameters choose between local event mode and invitation mode; most
    /// members branch on Parameters.InvitiAdEventoItem being null.
    /// </summary>
    public class EventDetailViewModel : JustViewModelBase<EventDetailViewModel.Param>
    {
        #region Param Class

        public class Param : VQMvxParams
        {
            /// <summary>
            /// When null, GetValueOrDefault in the repository lookups turns it into Guid.Empty.
            /// </summary>
            public Guid? _codEvento = null;
            /// <summary>
            /// Non-null switches every branch in the class to invitation mode, which shows data
            /// from this item instead of the local event tables.
            /// </summary>
            public InvitiAdEventoModel InvitiAdEventoItem { get; set; }
            public string _codAzi = "";
        } 
        #endregion

        /// <summary>
        /// Receives the countdown text built in UpdateTimer.
        /// </summary>
        public Action<string> OnTimerChanged;
        /// <summary>
        /// Arguments are total participants, participants whose barcode contains the event's
        /// COD_AZI, and EventItem.M_NUMBER; invitation mode passes null for the last two.
        /// </summary>
        public Action<int, int?, int?> OnPartecipantsCountChanged;
        public Action OnEditChanged;
        public Action OnTimerTimeout;

        /// <summary>
        /// Recreated for each participant update run; StopUpdatePartecipants cancels the latest
        /// one.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        /// <summary>
        /// Set only when the event's COD_AZ matches the current CodIncaricata; Dispose unsubscribes
        /// only when it is set.
        /// </summary>
        private MvxSubscriptionToken _tokenMultipleScanTimeout;
        /// <summary>
        /// Start time from ModelsUtilities.GetEventTimer; the countdown runs from this value for
        /// EventTypeItem.DURATA_TIMER.
        /// </summary>
        private DateTime? _timerModel;
        private List<EventoPartecipanti> _partecipantiList;
        private int _nPartecipantsCount;
        private int _nAutoPartecipantsCount;
        private string _timerCountDownString;
        /// <summary>
        /// Set by Activate when the event has no type code or no hotel code; Refresh then shows an
        /// error and closes the page.
        /// </summary>
        private bool _isThereDataError = false;
        /// <summary>
        /// Set by each navigation method so the next Refresh reloads participants after returning
        /// from a child page; Activate clears it.
        /// </summary>
        private bool _isNavigationActive = false;

        /// <summary>
        /// False until the first participant update attempt finishes, so GetPatecipantsList starts
        /// the automatic server update only once per activation.
        /// </summary>
        private bool autoSyncStartViewModel;
        /// <summary>
        /// Reset in Activate; while true, UpdateTimer does nothing.
        /// </summary>
        public bool _skipOnBackPressed;

        public IJustSyncProperties SyncPropertiesJust { get; private set; }
        private IModelsUtilities ModelsUtilities { get; set; }
        public IWebApiConfigurations WebApiConfigurations { get; }

        public bool IsDeleteEnabled { get; private set; }
        public bool IsBeepButtonEnabled { get; private set; }
        public string ViewTitle { get; private set; }
        public bool IsPartecipantsQuering { get; private set; } = false;
        public bool IsPartecipantsQueringSync { get; private set; } = false;
        public bool IsTimedOut { get; private set; } = false;
        /// <summary>
        /// Default hotel from the "Home" configuration entry, or null when that entry or its hotel
        /// is missing.
        /// </summary>
        private DefaultHotelModel EventiDefaultHotel => WebApiConfigurations.GetValue<HomeDataModel>("Home")?.DefaultHotel;

        public bool IsNoteVisible
        {
            // The "ZZZZZ" fallback is used when no default hotel is configured, so an event whose
            // COD_HOTEL is that literal still counts; in invitation mode the invitation's hotel
            // code is compared against the same literal.
            get => this.EventItem.COD_HOTEL == (this.EventiDefaultHotel?.CodHotel ?? "ZZZZZ") || this.Parameters.InvitiAdEventoItem?.COD_HOTEL == "ZZZZZ";
        }

        public bool IsMapsVisible
        {
            get
            {
                // A missing hotel or coordinate counts as 0, and both latitude and longitude must
                // be non-zero.
                if ((this.HotelItem?.LATITUDINE ?? 0) != 0 && (this.HotelItem?.LONGITUDINE ?? 0) != 0)
                    return true;

                // Same two-coordinate check on the invitation item, used when the hotel has no
                // coordinates.
                if ((this.Parameters.InvitiAdEventoItem?.LATITUDINE ?? decimal.Zero) != decimal.Zero && (this.Parameters.InvitiAdEventoItem?.LONGITUDINE ?? decimal.Zero) != decimal.Zero)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Start as empty instances so the view can bind before any data is loaded.
        /// </summary>
        public Evento EventItem { get; private set; } = new Evento();
        public Hotels HotelItem { get; private set; } = new Hotels();
        public TipoEvento EventTypeItem { get; private set; } = new TipoEvento();

        /// <summary>
        /// Dependencies come in through the constructor; the sync properties supply the current
        /// codes compared against the event.
        /// </summary>
        public EventDetailViewModel(IJustSyncProperties iSyncPropertiesJust, IModelsUtilities iModelsUtilities, IWebApiConfigurations iWebApiConfigurations) : base()
        {
            this.SyncPropertiesJust = iSyncPropertiesJust;
            this.ModelsUtilities = iModelsUtilities;
            this.WebApiConfigurations = iWebApiConfigurations;
            _timerCountDownString = string.Empty;
        }

        /// <summary>
        /// First load of the page; Refresh relies on what it sets, above all _isThereDataError.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            _skipOnBackPressed = false;
            _isNavigationActive = false;
            autoSyncStartViewModel = false;

            try
            {
                // Activate adds this handler and Dispose removes it.
                AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage; // Check data validità del token

                if (this.Parameters.InvitiAdEventoItem is null)
                {
                    // Estrazione informazioni dal database
                    this.EventItem = DBRepository.DBEventoRepo.GetItem(Parameters._codAzi, this.Parameters._codEvento.GetValueOrDefault());
                    _isThereDataError = false;
                    _timerModel = null;
                    _nPartecipantsCount = 0;
                    _nAutoPartecipantsCount = 0;

                    // An event without a type code or hotel code cannot be shown, so the
                    // participant load and the delete check are skipped and the error is left for
                    // Refresh to report.
                    if(EventItem.COD_TIPO!=default(Guid) && !string.IsNullOrEmpty(EventItem.COD_HOTEL))
                    this.EventTypeItem = DBRepository.DBTipoEventoRepo.GetItem(this.EventItem.COD_TIPO);
                    else
                    {
                        _isThereDataError = true;
                        return;
                    }

                    // GetPatecipantsList returns at its first await, so this count usually runs
                    // while _partecipantiList is still null and reports zero; the list load later
                    // calls ReInit, which counts again.
                    this.GetPatecipantsList();
                    this.SetPartecipantsCount();

                    // Visibilità Delete
                    this.IsDeleteEnabled = false;
                    // Delete and the scan timeout subscription apply only when the event belongs
                    // to the current CodIncaricata.
                    if (this.EventItem.COD_AZ == this.SyncPropertiesJust.CodIncaricata)
                    {
                        this.IsDeleteEnabled = this.CheckDeleteEnabled();

                        _tokenMultipleScanTimeout = MessengerInstance.Subscribe<MultipleScanTimeout>(action =>
                        {
                            OnTimerTimeout?.Invoke();
                        });
                    }
                }
                else
                {
                    //Caricamento event dati presi da db Inviti AD
                    this.HotelItem = new Hotels();
                    // Invitation mode builds display-only objects from the invitation fields;
                    // nothing is read from the event tables.
                    this.EventTypeItem = new TipoEvento();

                    this.HotelItem.NOME = this.Parameters.InvitiAdEventoItem.HOTEL;
                    this.EventTypeItem.DESCRIZIONE = this.Parameters.InvitiAdEventoItem.TIPO_EVENTO;
                    this.EventItem.NOTE = this.Parameters.InvitiAdEventoItem.NOTE;
                }
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione " + nameof(Activate), ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
            }
        }

        /// <summary>
        /// Called each time the page is shown; in local mode it either reports a data error or
        /// rebuilds all derived state.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();

            try
            {
                if (this.Parameters.InvitiAdEventoItem is null)
                {
                    if (_isThereDataError == true)
                    {
                        // Clears the title, counts and hotel code so no partial data stays on
                        // screen behind the error dialog.
                        ViewTitle = string.Empty;
                        _nPartecipantsCount = 0;
                        _nAutoPartecipantsCount = 0;
                        this.EventItem.COD_HOTEL = string.Empty;

                        OnDefaultMessage?.Invoke(TextSource.GetText("Error"), TextSource.GetText("EventDataError"), TextSource.GetText("Ok"), null, () => 
                        {
                            // Closing the page is the only action on the error dialog.
                            GoBack();
                        }, null);

                        return; // Interruzione della funzione se c'è un errore nel passaggio dei parametri
                    }

                    if (_isNavigationActive == true)
                    {
                        // Coming back from a child page: counts and timer are cleared first, then
                        // the participant list is reloaded in the background, and that load ends
                        // with its own ReInit.
                        this.ResetValues();
                        this.GetPatecipantsList();
                    }

                    this.ReInit();
                }
                else
                {
                    // Invitation mode has no timer or delete rules, so only the title and
                    // participant count are refreshed.
                    this.SetLayoutVisibleViews();
                    this.SetPartecipantsCount();
                }
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione " + nameof(Refresh), ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
            }
        }
   
        // Funzione di chiusura delle subscription
        public override void Dispose()
        {
            // Removes the handlers that Activate added, so a disposed instance gets no more token
            // or scan timeout messages.
            base.Dispose();

            IsTimedOut = false;

            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage; // Check data validità del token

            if (_tokenMultipleScanTimeout != null)
                MessengerInstance.Unsubscribe<MultipleScanTimeout>(_tokenMultipleScanTimeout);
        }

        /// <summary>
        /// Order matters: SetData reloads the event and scales the timer duration before the
        /// layout, timer, count and delete checks read them.
        /// </summary>
        private void ReInit()
        {
            // Estrazione informazioni dal database
            this.SetData();
            this.SetLayoutVisibleViews();
            this.UpdateTimer();
            this.SetPartecipantsCount();
            this.IsDeleteEnabled = this.CheckDeleteEnabled();
        }

        /// <summary>
        /// Removes only the local row; the view calls this only when CheckDeleteEnabled allows it.
        /// </summary>
        public void DeleteEvent()
        {
            DBRepository.DBEventoRepo.DeleteItem(this.EventItem);
        }

        /// <summary>
        /// async void, so failures of the upload are not seen by the caller.
        /// </summary>
        public async void SendInvitation()
        {
            // Nothing happens, and no message is shown, when ModelsUtilities.IsPossibleSave
            // rejects the event.
            if(ModelsUtilities.IsPossibleSave(this.EventItem))
            {
                //Controllo se il Evento non è stato ancora sincronizzato (appena creato) non deve entrare
                if (this.EventItem.COD_EVENTO != null && this.EventItem.COD_EVENTO != Guid.Empty) // Controllo nullable prima di .Value
                {
                    // An empty or null result means the upload succeeded; any other string is
                    // shown to the user as information.
                    string errorMessage = await this.AttachLoading(async () => await AppManager.Instance.SyncAllData.UplaodEvent(this.EventItem));

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        OnAlertMessage?.Invoke(TextSource.GetText("Info"), errorMessage, MessageType.Info);
                    }
                    else
                    {
                        // Marks the local row as synced so IsEventEditable and CheckDeleteEnabled
                        // treat the event as synced.
                        DBRepository.DBEventoRepo.UpdateCustomIsSyncItem(this.EventItem.COD_AZI, this.EventItem.COD_EVENTO.Value, true);
                        OnAlertMessage?.Invoke(TextSource.GetText("Successo"), TextSource.GetText("SynchronizationWithSuccess"), MessageType.Success);
                        OnEditChanged?.Invoke();
                    }
                }
                else
                {
                    OnAlertMessage?.Invoke(TextSource.GetText("Info"), TextSource.GetText("NotSynchronizationUntilYouSaveTheEvent"), MessageType.Error);
                }
            }
        }

        /// <summary>
        /// Invitation mode only: sends the chosen response for the invitation's event.
        /// </summary>
        public async void HandleResponseButtonClicked(int response)
        {
            (string message, InvitiAdEventoModel.ColorStates color_state) = await this.AttachLoading(async () => await AppManager.Instance.SyncAllData.SendInvitationResponse(this.Parameters.InvitiAdEventoItem.COD_EVENTO, response));

            // An empty message means success, and only then is the returned color state stored on
            // the invitation item.
            if (!string.IsNullOrEmpty(message))
            {
                OnAlertMessage?.Invoke(TextSource.GetText("Info"), message, MessageType.Info);
            }
            else
            {
                // Funzione che aggiorna il COLOR_EVENT basandosi sull'enum restituita
                this.Parameters.InvitiAdEventoItem.COLOR_EVENT = color_state;
            }
        }

        /// <summary>
        /// Runs only in local mode, never while another run is active, and only when the user
        /// pressed the button or the beep button is disabled; UpdateTimer disables the beep button
        /// first so its timeout call passes this check.
        /// </summary>
        public async void HandleUpdatePartecipantsButtonPressed(bool userAction = false)
        {
            if (this.Parameters.InvitiAdEventoItem is null && this.IsPartecipantsQueringSync == false && (this.IsBeepButtonEnabled == false || userAction == true))
            {
                this.IsPartecipantsQueringSync = true;

                OnLoadingAsyncStart?.Invoke();

                // With no connection, the update is skipped and the error is shown only if a local
                // list load is running at the same time.
                if (await NetworkManager.IsInternetAvailableAsync() == true)
                {
                    _cancellationToken = new CancellationTokenSource();
                    string message = string.Empty;

                    await Task.Run(async () =>
                    {
                        try
                        {
                            // An exception here leaves message empty, so the success branch below
                            // reloads the event and participants from the local database.
                            message = await AppManager.Instance.SyncAllData.UpdatePartecipants(this.EventItem.COD_AZI, this.EventItem.COD_EVENTO, this.EventItem.COD_EVENTO_SERVER);
                        }
                        catch
                        {
                            // Catch per non generare il crash dell'app al cambio di data, il messaggio rimane vuoto
                        }
                    }, _cancellationToken.Token);

                    if (!string.IsNullOrEmpty(message))
                    {
                        OnAlertMessage?.Invoke(TextSource.GetText("Attenzione"), message, MessageType.Error);
                    }
                    else
                    {
                        // Reloads the event because the server update may have changed the local
                        // row.
                        this.EventItem = DBRepository.DBEventoRepo.GetItem(this.Parameters._codAzi, this.Parameters._codEvento.GetValueOrDefault());

                        OnEditChanged?.Invoke();

                        this.GetPatecipantsList();
                        this.SetPartecipantsCount();
                    }
                }
                else if (this.IsPartecipantsQuering == true)
                {
                    OnAlertMessage?.Invoke(TextSource.GetText("Attenzione"), TextSource.GetText("CheckInternetConnection"), MessageType.Error);
                }

                this.IsPartecipantsQueringSync = false;
                OnLoadingAsyncEnd?.Invoke();

                // After the first attempt, with or without a connection, GetPatecipantsList stops
                // starting the automatic update.
                this.autoSyncStartViewModel = true;
            }
        }

        public void StopUpdatePartecipants()
        {
            // Null-safe because no update may have run yet.
            _cancellationToken?.Cancel();
        }

        /// <summary>
        /// Editable only in local mode, for an event that has no server code and is not synced; the
        /// private setter only raises OnEditChanged.
        /// </summary>
        public bool IsEventEditable
        {
            get
            {
                bool isEditable = false;

                if (this.Parameters.InvitiAdEventoItem is null)
                    if (!EventItem.COD_EVENTO_SERVER.HasValue && !EventItem.IS_SYNCED)
                        isEditable = true;

                return isEditable;
            }
            private set
            {
                OnEditChanged?.Invoke();
            }
        }

        /// <summary>
        /// All four must hold: no list load running, local mode, not synced, and no participants
        /// counted yet.
        /// </summary>
        private bool CheckDeleteEnabled()
        {
            bool deleteEnabled = false;

            //Se non si stanno caricando i dati dei partecipanti, se non ci sono inviti (DBITEM null) e se non è sincronizzato e se non ci sono ancora partecipanti allora il DELETE è vidible
            if (this.IsPartecipantsQuering == false && this.Parameters.InvitiAdEventoItem is null && EventItem.IS_SYNCED == false && _nPartecipantsCount <= 0)
                deleteEnabled = true;

            return deleteEnabled;
        }

        /// <summary>
        /// Also refreshes _timerModel from the participant list, so UpdateTimer and the scanner
        /// page use the latest start time.
        /// </summary>
        public bool IsScannerEnabled(bool isMessageEnabled = true)
        {
            bool resultEnabled = true;

            // No decision while the list is loading; the scanner is treated as disabled.
            if (IsPartecipantsQuering == true)
                return false;

            _timerModel = ModelsUtilities.GetEventTimer(_partecipantiList);

            if (_timerModel.HasValue && this.EventTypeItem != null)
            {
                // Remaining time is start plus DURATA_TIMER minutes minus now; for example start
                // 10:00, DURATA_TIMER 5 and now 10:06 gives −60 s, so scanning is disabled.
                // SetData has already multiplied DURATA_TIMER by 60 after each load.
                TimeSpan ts = _timerModel.Value.AddMinutes(this.EventTypeItem.DURATA_TIMER).Subtract(DateTime.Now);

                if (ts.TotalSeconds <= 0)
                {
                    resultEnabled = false;

                    if (isMessageEnabled == true)
                    {
                        // The alert is shown only when the page is not about to navigate;
                        // IsTimedOut is set either way.
                        if (!_isNavigationActive)
                        {
                            OnAlertMessage?.Invoke(TextSource.GetText("Attenzione"), TextSource.GetText("BeepateTimeoutEventMessage"), MessageType.Info);
                        }

                        IsTimedOut = true;
                    }

                    
                }
            }

            return resultEnabled;
        }

        /// <summary>
        /// Does nothing after a timeout or when back navigation is being skipped, so the timeout
        /// actions below run at most once until IsTimedOut is cleared.
        /// </summary>
        public void UpdateTimer()
        {
            if (!IsTimedOut && !_skipOnBackPressed)
            {
                if (this.EventTypeItem != null && _timerModel.HasValue)
                {
                    _timerCountDownString = ModelsUtilities.UpdateTimerText(this.EventTypeItem.DURATA_TIMER, _timerModel, TextSource.GetText("LblCountDown"), TextSource.GetText("BeepateTimeoutEventMessage"));

                    OnTimerChanged?.Invoke(_timerCountDownString);

                    // The timeout is detected by comparing with the localized timeout text that
                    // UpdateTimerText returns once the time is up.
                    if (_timerCountDownString.Equals(TextSource.GetText("BeepateTimeoutEventMessage")))
                    {
                        this.IsBeepButtonEnabled = false;
                        this.IsTimedOut = true;
                        OnTimerTimeout?.Invoke();
                        // A final participant update after the timeout; the beep button was
                        // disabled just before, so the guard lets this call through.
                        HandleUpdatePartecipantsButtonPressed();
                    }
                }
            }
        }

        /// <summary>
        /// EventItem is assigned first because IsNoteVisible reads its COD_HOTEL to choose between
        /// the default hotel and a stored hotel.
        /// </summary>
        private void SetData()
        {
            if (this.Parameters.InvitiAdEventoItem is null)
            {
                this.EventItem = DBRepository.DBEventoRepo.GetItem(Parameters._codAzi, this.Parameters._codEvento.GetValueOrDefault());
                this.HotelItem = IsNoteVisible ? DBRepository.DBHotelsRepo.CreateDefaultHotel(Parameters._codAzi, this.EventItem.COD_HOTEL, AppResources.EventDetailEditViewModel_DefaultHotelDescription) : DBRepository.DBHotelsRepo.GetItem(Parameters._codAzi, this.EventItem.COD_HOTEL);
                this.EventTypeItem = DBRepository.DBTipoEventoRepo.GetItem(this.EventItem.COD_TIPO);

                // Multiplies by 60 on every load, so DURATA_TIMER is read from the scaled value
                // after each SetData.
                if(EventTypeItem!=null)
                this.EventTypeItem.DURATA_TIMER *= 60;
            }
        }

        /// <summary>
        /// async void: callers continue at the first await, and the end of this method runs ReInit
        /// and OnUIUpdate on its own.
        /// </summary>
        private async void GetPatecipantsList()
        {
            // While true, IsScannerEnabled returns false and CheckDeleteEnabled denies delete.
            this.IsPartecipantsQuering = true;

            if (this.Parameters.InvitiAdEventoItem is null)
            {
                await Task.Run(() =>
                {
                    // Cleared first so any count taken during the load sees null and reports zero.
                    this._partecipantiList = null; // Reset della lista dei partecipanti per evitare errori di conteggio e di visualizzazione
                    this._partecipantiList = DBRepository.DBEventoPartecipantiRepo.GetItems(this.EventItem.COD_AZI, this.EventItem.COD_EVENTO).ToList();
                });
            }

            this.IsPartecipantsQuering = false;

            // Rebuilds the timer, count and delete state now that the list is loaded.
            this.ReInit();

            // Aggiornamento automatico della lista dei partecipanti con UpdatePartecipants, solo al primo avvio e ad un tocco dell'utente
            if (!this.autoSyncStartViewModel)
            {
                this.HandleUpdatePartecipantsButtonPressed();
            }            

            OnUIUpdate?.Invoke();
        }

        /// <summary>
        /// Sends the current counts to the view; errors are logged with the event codes and the
        /// previous counts stay.
        /// </summary>
        private void SetPartecipantsCount()
        {
            if (this.Parameters.InvitiAdEventoItem is null)
            {
                try
                {
                    if (this._partecipantiList != null)
                    {
                        // Introdotta la funzione Distinct per evitare che vengano ricalcolati dati già presenti in lista
                        this._nPartecipantsCount = _partecipantiList.Distinct().Count();
                        // Auto participants are those whose read barcode contains the event's
                        // COD_AZI.
                        this._nAutoPartecipantsCount = _partecipantiList.Where(p => p.BARCODE_LETTO.Contains(EventItem.COD_AZI)).Distinct().Count();
                    }
                    else
                    {
                        this._nPartecipantsCount = 0;
                        this._nAutoPartecipantsCount = 0;
                    }

                    OnPartecipantsCountChanged?.Invoke(this._nPartecipantsCount, this._nAutoPartecipantsCount, EventItem.M_NUMBER);
                }
                catch (Exception ex)
                {
                    Utilities.Analytics.Track("EventItem.COD_AZI = " + EventItem.COD_AZI + "\n EventItem.COD_EVENTO = " + EventItem.COD_EVENTO.ToString() + "\n " + ex.Message, GetType().Name + " Funzione " + nameof(SetPartecipantsCount) , ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
            else
            {
                try
                {
                    // Invitation mode counts stored participants by the current CodAzienda and the
                    // invitation's event code.
                    this._nPartecipantsCount = DBRepository.DBEventoPartecipantiRepo.GetItems(SyncPropertiesJust.CodAzienda, this.Parameters.InvitiAdEventoItem.COD_EVENTO).Distinct().Count();
                    OnPartecipantsCountChanged?.Invoke(this._nPartecipantsCount, null, null);
                }
                catch (Exception ex)
                {
                    Utilities.Analytics.Track("SyncPropertiesJust.CodAzienda = " + SyncPropertiesJust.CodAzienda + "\n this.Parameters.InvitiAdEventoItem.COD_EVENTO = " + this.Parameters.InvitiAdEventoItem.COD_EVENTO.ToString() + "\n " + ex.Message, GetType().Name + " Funzione " + nameof(SetPartecipantsCount), ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);
                }
            }
        }

        /// <summary>
        /// Clears the timer start and counts and tells the view before a reload.
        /// </summary>
        private void ResetValues()
        {
            _timerModel = null;
            _nPartecipantsCount = 0;
            _nAutoPartecipantsCount = 0;
            OnPartecipantsCountChanged?.Invoke(_nPartecipantsCount, _nAutoPartecipantsCount, EventItem.M_NUMBER);
        }

        /// <summary>
        /// Chooses the title by mode, then decides whether the scan button is enabled, using
        /// IsScannerEnabled without its alert.
        /// </summary>
        private void SetLayoutVisibleViews()
        {
            this.ViewTitle = this.Parameters.InvitiAdEventoItem is null ? this.EventItem.TITOLO : this.Parameters.InvitiAdEventoItem.TITOLO;

            if(EventItem == null && this.Parameters.InvitiAdEventoItem is null)
            {
                // Local mode with no event row: a placeholder event dated now, with scanning off.
                this.EventItem = new Evento();
                this.EventItem.DATA = DateTime.Now;
                this.IsBeepButtonEnabled = false;
            }
            else
            {
                if (this.Parameters.InvitiAdEventoItem is null)
                    this.IsBeepButtonEnabled = this.IsScannerEnabled(false);
                else
                    this.IsBeepButtonEnabled = false;
            }
        }

        #region NAVIGATIONS
        /// <summary>
        /// Each navigation sets _isNavigationActive so the next Refresh reloads the participants.
        /// </summary>
        public void GoToEventDetailEditPage()
        {
            var Param = new EventDetailEditViewModel.Params(this.EventItem.COD_AZI, this.EventItem.COD_EVENTO.GetValueOrDefault(), EntityEditPageMode.EDIT);
            this.ShowViewModel<EventDetailEditViewModel, EventDetailEditViewModel.Params>(Param);
            _isNavigationActive = true;
        }

        public void GoToChoiceInvitedPage()
        {
            // Passes whether the countdown has not yet timed out.
            var Param = new ChoiceInvitedViewModel.Params(!IsTimedOut, this.Parameters._codEvento.GetValueOrDefault());
            this.ShowViewModel<ChoiceInvitedViewModel, ChoiceInvitedViewModel.Params>(Param);
            _isNavigationActive = true;
        }

        public void GoToPartecipantsListPage()
        {
            // The participant update is cancelled before leaving so it does not keep running
            // behind the child page.
            StopUpdatePartecipants();
            var Param = new PartecipantsListViewModel.Params(this.EventItem);
            this.ShowViewModel<PartecipantsListViewModel, PartecipantsListViewModel.Params>(Param);
            _isNavigationActive = true;
        }

        public void GoToScannerQRPage()
        {
            // Chiamata a StopUpdatePartecipants quando si passa allo ScannerQR per liberare la risorsa e non avere problemi
            StopUpdatePartecipants();
            // Passes the timer start and the scaled duration, or 0 with no event type, so the
            // scanner page can run the same countdown.
            var Param = new ScannerQRViewModel.Param(EventItem != null ? EventItem.COD_AZI : string.Empty, EventItem.COD_EVENTO.GetValueOrDefault(), ScanQRMode.CONTINUOUSLY, _timerModel, EventTypeItem != null ? EventTypeItem.DURATA_TIMER : 0);
            this.ShowViewModel<ScannerQRViewModel, ScannerQRViewModel.Param>(Param);
            _isNavigationActive = true;
        }

        public void ReOpen()
        {
            // Closes this page; on Android a ReopenEventPage message with the event codes is then
            // published.
            GoBack();

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                MessengerInstance.Publish(new ReopenEventPage(this, EventItem.COD_AZI, EventItem.COD_EVENTO));
            }
        }

        public void GoBack()
        {
            // Cancels any participant update before closing.
            StopUpdatePartecipants();
            this.Close(this);
        }
        #endregion
    }
}
