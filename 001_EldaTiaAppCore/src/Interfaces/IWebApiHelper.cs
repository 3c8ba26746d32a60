using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Models;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Net;

namespace EldaTia.App.Core.Interfaces
{
    /// <summary>
    /// Typed wrappers over the server API; most calls take their token from the session.
    /// </summary>
    public interface IWebApiHelper : IWebApiRequest
    {
        #region Events

        /// <summary>
        /// Evento scatenato quando viene ricevuto un messaggio relativo alla validità del token di accesso.
        /// Il token potrebbe presentsi in imminente scadenza oppure la sessione essere terminata.
        /// Il secondo parametro del metodo indica quanto segue:
        ///  - false: il token è in imminente scadenza
        ///  - true: il token è scaduto e la sessione è stata terminata
        /// </summary>
        event Action<bool, string> OnTokenValidityMessage;
        /// <summary>
        /// Evento scatenato quando all'utente viene segnalato che l'App che sta utilizzando non è più supportata dal server.
        /// Il secondo parametro indica se la scadenza è imminente, mentre il terzo parametro indica se la scadenza è avvenuto in passato.
        /// Nello specifico:
        /// - false, false --> le chiamate al server non sono ancora state bloccate
        /// - true, false --> le chiamate al server si bloccheranno a breve
        /// - false, true --> le chiamate al server risultano bloccate da tempo
        /// - true, true --> le chiamate al server risultano bloccate, e il blocco è imminente
        /// </summary>
        event Action<bool, bool, bool> OnAppNotSupportedInvoked;
        /// <summary>
        /// Evento scatenato quando nella comunicazione col server si è verificato un errore, o si è verificata un'eccezione del server; in questo caso per scatenare l'evento,
        /// occorre che all'interno del CLoud_API sia attivo il flag IS_RETRY = true, per simulare l'errore sul dispositivo.
        /// </summary>
        event Action OnSyncAborted;

        /// <summary>
        /// Evento scatenato quando viene rilevato l'inizio dell'invio di un file (o del download)
        /// </summary>
        event Action<string, int?> OnUploadProgressStart;
		/// <summary>
		/// Evento scatenato quando viene rilevato un cambio di avanzamento di progresso nell'invio di un file (o del download)
		/// </summary>
		event Action<string, int?> OnUploadProgressUpdate;
		/// <summary>
		/// Evento scatenato quando viene rilevata la conclusione dell'invio di un file + (o del download)
		/// </summary>
		event Action OnUploadProgressEnd;

        #endregion

        /// <summary>
        /// Sends the database file at dbPath; returns success and a message.
        /// </summary>
        Task<Tuple<bool, string>> UploadDatabase(string dbPath);

        /// <summary>
        /// Returns the HTTP status, a message and the raw JSON body so callers can read token
        /// fields.
        /// </summary>
        Task<Tuple<HttpStatusCode, string, JObject>> LoginAccess(string username, string password);
        /// <summary>
        /// Checks the username before the password step of login.
        /// </summary>
        Task<Tuple<HttpStatusCode, string, JObject>> PreLoginAccess(string username);
        Task<string> CheckNomeUtente(string LoginUtente);

        /// <summary>
        /// Starts registration with the representative code and birth date; returns two strings
        /// from the server.
        /// </summary>
        Task<Tuple<string, string>> RegistrationFunction(string incaricata, DateTime birthDate);

        Task<string> RegistrationWithCodeFunction(string username, string codRegistrazione, string password, string confirm, string eldaTiaCode);

        /// <summary>
        /// Asks the server whether the current access token is still valid.
        /// </summary>
        Task<bool> CheckTokenValidity();
        /// <summary>
        /// Requests a new token; false when the refresh fails.
        /// </summary>
        Task<bool> RefreshToken();

        Task<string> ChangePassword(string username, string oldPassword, string newPassword, string confirmPassword);
        Task<string> ResetPasswordUsername(string codInc, string dataNascita);
        /// <summary>
        /// Completes the reset with the code the server sent; returns success and a message.
        /// </summary>
        Task<Tuple<bool, string>> ResetPasswordCodReset(string codInc, string dataNascita, string resetCode, string newPassword, string confirmPassword);
        /// <summary>
        /// Sends the device token so the server can reach this device.
        /// </summary>
        void RegisterDevice();
        Task<Tuple<bool, string>> DeleteAccount();
        Task<string> GetUserPhotoImage();
        /// <summary>
        /// Returns a message and the three flags of OnAppNotSupportedInvoked.
        /// </summary>
        Task<Tuple<string, bool, bool, bool>> GetVersioneAppSupportata(bool progressBarEnabled = false);
        /// <summary>
        /// Saves an event on the server; returns two strings from the response.
        /// </summary>
        Task<Tuple<string, string>> PostSaveEvent(Evento ev);
        Task<string> PostCheckEvent(Evento ev);
        Task<RestResponse> PostSaveAutoBeep(EventoPartecipanti e);
        Task<List<InvitiAdEventoModel>> InvitiAdEvento();
        /// <summary>
        /// STATO is the invitation answer sent to the server.
        /// </summary>
        Task<bool> PostConfermaPartecipazione(Guid? COD_EVENTO, int STATO);
        /// <summary>
        /// Paged: take is the page size, skip the number of items to skip.
        /// </summary>
        Task<List<EventiEliminatoModels>> GetRecuperaTuttiEventiAz(int take, int skip);
        Task<bool> PostConvocaPartecipanti(Guid? COD_EVENTO, string COD_AG);
        Task<List<RecoverAgenteModel>> GetMonitorConvocazioni(Guid? COD_EVENTO);
        Task<List<RecoverAgenteModel>> PostRecuperaAG();
        /// <summary>
        /// Coordinates are decimal, as sent to the server.
        /// </summary>
        Task<List<EventoVicinanzeModel>> GetEventiVicinanze(decimal lat, decimal lng);
        Task<List<HotelsAutorizzatiModel>> GetHotels();
        Task<List<TipoEvento>> GetTipologie();
        /// <summary>
        /// Uses the company code and both the local and server event ids.
        /// </summary>
        Task<BeepateRicevuteContatoriEventoModel> RecuperaBeepateContatoriEvento(string COD_AZI, Guid? COD_EVENTO, Guid? COD_EVENTO_SERVER);
        string GetListQueueDefault();
        Task<List<VenditeSpecialiAttiveTotali>> GetAvailableSpecialSales(bool loadClosedVS);
        /// <summary>
        /// numero is the number of items booked for that week.
        /// </summary>
        Task<JObject> PostPrenotaVenditaSpeciale(string COD_AZI, string SIGLA, int numero, string dateSettimana);
        Task<JObject> PostAnnullaVenditaSpeciale(string COD_AZI, string SIGLA, string dateSettimana);
        /// <summary>
        /// Returns the remaining balance for that special sale in that week.
        /// </summary>
        Task<int> GetVenditeSpecialiSaldo(string COD_VSP, string SETTIMANA);
        Task<string> GetCurrentWeek();
        /// <summary>
        /// Returns the raw file bytes of one document type for the recruit.
        /// </summary>
        Task<byte[]> DownloadDocumentoReclutamento(string codTipoDoc, Guid guidReclutamento);
        Task<List<DocumentoReclutaNonValido>> DownloadDocumentiReclutaNonValidi(Guid guidReclutamento);
        Task<Tuple<string, string>> GetStatoReclutamento(Guid guidReclutamento);
        /// <summary>
        /// tipoUso filters by usage; disponibileApp keeps only types available in the app.
        /// </summary>
        Task<List<ReclutamentiTipoDocumentoSync>> GetElencoTipologiaDocumento(string tipoUso, bool disponibileApp);
        Task<ReclutamentiDocumento> GetTipologiaDocumento(string codTipoDoc);
        Task<List<ReclutamentoStato>> RecuperaListStatoReclutamento(ReclutamentiStatiSync listGuidReclutamenti);
        Task<List<DocumentoScartato>> RecuperaTipoDocumentiNonValidi(Guid guidReclutamento);
        /// <summary>
        /// The checksum lets the server verify the buffer it received.
        /// </summary>
        Task<Tuple<bool, string>> UploadSingoloDocumentoGenerico(string json, byte[] buffer, string checksum, string fileName);
        Task<bool> UploadDatiAnagraficiReclutamento(Reclutamento recluta);
        Task<List<ReclutamentoDocumentoConStatoReclutamentoModel>> RecuperaDocumentiReclutamento(Guid guidReclutamento);

        /// <summary>
        /// Each pair is a search field and its value.
        /// </summary>
        Task<List<AdvancedSearchClienteModel>> AdvancedSearchClienti(List<KeyValuePair<string, object>> searchParams);
        Task<List<ProdottoTavolettaModel>> GetProdottiTavoletta();

        #region Gestione Partecipazioni (Propositori)

        /// <summary>
        /// Removes the order proposal of one participant in one party.
        /// </summary>
        Task<bool> EliminaPropostaOrdine(Guid idPartecipante, Guid idParty);


        /// <summary>
        /// Recupera il numero di notifiche da leggere
        /// </summary>
        Task<int> GetUserCountNotificationToRead();


        /// <summary>
        /// Recupera la lista delle notifiche degli utenti
        /// </summary>
        Task<List<UserNotificationModel>> GetUserNotifications();

        /// <summary>
        /// Imposta lo stato della notifica a letta
        /// </summary>
        Task<bool> SetUserNotificationState(Guid notificationId, bool alreadyRead);

        /// <summary>
        /// Elimina la notifica utenti
        /// </summary>
        Task<bool> DeleteUserNotifications(Guid notificationId);
        #endregion

        #region Gestione Individuazioni

        Task<int> GetCountIndividuazioniToManage();
        Task<int> GetCountMaxLoad();
        /// <summary>
        /// A null take or skip leaves paging to the server.
        /// </summary>
        Task<List<Individuazioni>> GetIndividuazioni(string indiID, int? take, int? skip);
        Task<List<IndividuazioniAssign>> GetIndividuazioniAG(string individuazioneID);
        Task<List<IndividuazioniNotes>> GetIndividuazioniNotes(string individuazioneID);
        Task<bool> PostIndividuazioniNota(IndividuazioniNotes nota);
        /// <summary>
        /// notaID picks the note to update; the body holds the new content.
        /// </summary>
        Task<bool> PutIndividuazioniNota(string notaID, IndividuazioniNotes nota);
        Task<bool> DeleteIndividuazioniNota(string notaID);
        Task<bool> PutIndividuazioni(string indiID, Individuazioni indi);

        #endregion

        #region Gestione Miei Documenti

        /// <summary>
        /// Downloads a file from the Miei Documenti area by id.
        /// </summary>
        Task<byte[]> DownloadFile(Guid id);
		Task<byte[]> DownloadImageProfile(string codAzi, string codInc);
        Task<List<MieiDocumenti>> GetFilesDirectoriesMieiDocumenti(string cartellaID);
        /// <summary>
        /// Logs a document operation; the operation type and search text are sent as given.
        /// </summary>
        Task<bool> PostDocumentiLog(Guid? idFile, string pathFile, string tipoOperazione, string testoRicerca);

        #endregion

        #region Gestione Survey

        /// <summary>
        /// isAdmin chooses the admin view of the surveys.
        /// </summary>
        Task<List<Survey>> GetSurveys(bool isAdmin);
        Task<bool> PutSurvey(string surveyID, Survey survey);
        /// <summary>
        /// isStart chooses start or stop with the same request model.
        /// </summary>
        Task<SurveyQuestionStateResponseModel> StartStopSurvey(SurveyStartRequestModel startRequest, bool isStart);

        #endregion

        #region Gestione Meeting

        /// <summary>
        /// Meetings for the given id.
        /// </summary>
        Task<List<Meeting>> GetMeeting(string id);
        Task<bool> PostMeeting(Meeting meeting);
        Task<bool> PutMeeting(string meetingId, Meeting meeting);

        #endregion

        /// <summary>
        /// Builds the cloud API address for a company, representative and level.
        /// </summary>
        string CloudApiUrl(string codAzi, string codInc, string livello);

        #region Gestione Clienti

        /// <summary>
        /// Paged list of items bought by the customer.
        /// </summary>
        Task<List<ClientItem>> GetCustomerPurchasedItems(Guid idCustomer, int? take, int? skip);
        Task<int> GetCustomerPurchasedPartiesCountAsync(Guid idCustomer);

        #endregion Gestione Clienti

        #region DashboardHomeAgent

        Task<HomeDataModel> GetHomeData();

        #endregion DashboardHomeAgent
        
        #region MieOrdini

        Task<List<Order>> GetOrdersItemsAsync(string codInc,int? take, int? skip);
        Task<int> GetOrdersCountAsync(string codInc);
        /// <summary>
        /// The key tells whether deletion succeeded; the value holds the message. onlyOrder limits
        /// what is deleted.
        /// </summary>
        Task<Dictionary<bool, string>> EliminaOrdine(string codAzi, string codInc, string codWeek, bool onlyOrder);

        #endregion

        #region Tratte

        Task<ConfermaTratteResponseModel> GetTratte();
        /// <summary>
        /// Copies the routes of the given week.
        /// </summary>
        Task<CopyTratteResponseModel> CopiaTratte(string weekToCopy);
        Task<ConfirmTratteResponseModel> ConfirmTratte(ConfirmTratteRequestModel requestModel);

        #endregion Tratte

        #region Appuntamenti

	    /// <summary>
	    /// Works on the server directly, not through the local sync tables.
	    /// </summary>
	    Task<bool> DeleteAppointment(Guid appointmentID);

        Task<bool> UpdateAppointment(Appuntamento appointment);
        
        Task<bool> CreateAppointment(Appuntamento appointment);

        #endregion
    }
}
