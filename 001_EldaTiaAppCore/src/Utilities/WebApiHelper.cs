// Routes follow the convention: base + member name.
using System.Net;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace EldaTia.App.Core.Utilities
{
    /// <summary>
    /// Chiamate tipizzate al server: ogni membro va a base + nome del membro, con il corpo JSON
    /// dei suoi parametri, e restituisce la risposta come la leggono i chiamanti.
    /// </summary>
    public class WebApiHelper : WebApiRequest, IWebApiHelper
    {
        #region Constructor

        public WebApiHelper()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Coda locale dei promemoria (hotel, presenzeAdEvento, beepate) gestita da SyncAllData.
        /// </summary>
        public List<SchedulerTaskModel> ListQueue { get; set; } = new List<SchedulerTaskModel>();

        /// <summary>
        /// Null until Init runs, so every call that goes through Richiesta or Invia, and
        /// CloudApiUrl too, needs Init first. LoginAccess does not, because it always uses
        /// ServerAPI.
        /// </summary>
        private string _baseUrl;

        /// <summary>
        /// Init del servizio: l'indirizzo resta anche qui perché le chiamate lo passano a DoRequest.
        /// </summary>
        public override void Init(string webApiUrl, string webApiUser = null)
        {
            // The base Init runs first, then the address is kept here. A later Init changes the
            // address only for calls started after it.
            base.Init(webApiUrl, webApiUser);
            _baseUrl = webApiUrl;
        }

        /// <summary>
        /// Read again on every request rather than cached, so a token saved by RefreshToken through
        /// SyncPropertiesJust is carried by the next call. It is null when the resolved properties
        /// are null or hold no token.
        /// </summary>
        private string AccessToken => AppManager.Instance.SyncPropertiesJust?.AccessToken;
        #endregion

        #region Events

        /// <summary>
        /// First argument true means the server refused the session (for example, the credentials
        /// no longer work); false means a connection problem. The second argument is the text to
        /// show.
        /// </summary>
        public event Action<bool, string> OnTokenValidityMessage;
        /// <summary>
        /// Raised only by CheckTokenValidity, with the flags (false, false, true), when the saved
        /// IsAppSupported value is false.
        /// </summary>
        public event Action<bool, bool, bool> OnAppNotSupportedInvoked;
        /// <summary>
        /// Raised by Esegui for every response with status 0 or 5xx, whatever member made the call.
        /// </summary>
        public event Action OnSyncAborted;
        /// <summary>
        /// The three upload events are raised only by UploadDatabase, with the file name and a
        /// count of 1.
        /// </summary>
        public event Action<string, int?> OnUploadProgressStart;
        public event Action<string, int?> OnUploadProgressUpdate;
        public event Action OnUploadProgressEnd;
        #endregion

        #region Private methods

        /// <summary>
        /// POST base + metodo; corpo JSON (null = nessun corpo). Le chiamate anonime non portano il token.
        /// </summary>
        private Task<RestResponse> Richiesta(string metodo, object corpo, bool anonima = false)
        {
            // Base e token si leggono subito: un Init successivo di un altro chiamante non cambia questa chiamata.
            var baseUrl = _baseUrl;
            // For anonymous calls token stays null, so the request carries no token. Otherwise it
            // is the current AccessToken, which can still be null before login.
            var token = anonima ? null : AccessToken;
            // The anonymous objects the members pass, such as new { take, skip }, become the JSON
            // body, with the parameter names as property names.
            return Esegui(() => corpo == null
                ? DoRequest(baseUrl, metodo, null, token)
                : DoRequestBodyJSON(baseUrl, metodo, corpo, token));
        }

        /// <summary>
        /// POST multipart: campi di testo per nome di parametro, il file come parte "file".
        /// </summary>
        private Task<RestResponse> Invia(string metodo, List<KeyValuePair<string, object>> parametri)
        {
            var baseUrl = _baseUrl;
            var token = AccessToken;
            // Unlike Richiesta, there is no anonymous option here: multipart uploads always carry
            // the current token.
            return Esegui(() => DoRequest(baseUrl, metodo, parametri, token));
        }

        /// <summary>
        /// Every request goes through here, so callers always get a RestResponse and never an
        /// exception. A throw inside the request is tracked and turned into a response with status
        /// 0 and the exception's message, and that response then also counts as a communication
        /// failure below.
        /// </summary>
        private async Task<RestResponse> Esegui(Func<RestResponse> richiesta)
        {
            // Fuori dal thread del chiamante: alcuni chiamanti attendono con .Result.
            var risposta = await Task.Run(() =>
            {
                try
                {
                    return richiesta();
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message, GetType().Name + " Funzione Esegui", ex.StackTrace);
                    return new RestResponse { ErrorMessage = ex.Message, ErrorException = ex };
                }
            }).ConfigureAwait(false);

            // Errore di comunicazione o eccezione del server: la sincronizzazione in corso si interrompe
            if (risposta.StatusCode == 0 || (int)risposta.StatusCode >= 500)
            {
                // Example: status 0 (no connection, or a request that threw) or 503 raises
                // OnSyncAborted. A 404 or a 401 does not; those reach only the caller.
                OnSyncAborted?.Invoke();
            }
            return risposta;
        }

        /// <summary>
        /// Chiamata con risposta tipizzata; in caso di errore restituisce il valore costruito dal messaggio.
        /// </summary>
        private async Task<T> Chiama<T>(string metodo, object corpo, Func<string, T> fallimento, bool anonima = false)
        {
            // Example: GetOrdersCountAsync passes 0 as fallimento, so a 401, a 500 and an
            // unreadable body all return 0, the same value as a real count of zero.
            var risposta = await Richiesta(metodo, corpo, anonima).ConfigureAwait(false);
            return Leggi(risposta, fallimento);
        }

        private Task<T> Chiama<T>(string metodo, object corpo, T fallimento, bool anonima = false)
        {
            // Fixed-value overload: the error message is dropped and the given fallimento is
            // returned on any failure, for example false for the bool calls and null or a new list
            // for the list calls.
            return Chiama(metodo, corpo, _ => fallimento, anonima);
        }

        /// <summary>
        /// Calls behind the fetchable lists (orders, customer purchases) complete before returning: the lists'
        /// commands return at once and their callers read the count or the rows right after Execute
        /// (e.g. OrdersViewModel.InizializeOrders). Those callers run off the UI thread. The lead-note writes
        /// complete too: CreateIndiNoteViewModel.SaveChanges waits on the store's .Result on the UI thread, and the
        /// store's own await would then need that thread. So does a lead push: NotificationUtils waits on the UI
        /// thread for DataStoreIndividuazioni.GetItemAsync, which awaits GetIndividuazioni.
        /// </summary>
        private static Task<T> Completa<T>(Task<T> chiamata)
        {
            // Blocks the calling thread until the call ends, then wraps the result in an already
            // completed task. Failures here arrive as values, because Esegui and Leggi turn them
            // into the fallback result.
            return Task.FromResult(chiamata.GetAwaiter().GetResult());
        }

        private T Leggi<T>(RestResponse risposta, Func<string, T> fallimento)
        {
            // Any status outside 2xx goes to fallimento with the server's message. A 2xx body is
            // deserialised into T. If deserialising throws, the exception is tracked with the
            // request's resource, and fallimento gets the generic request-error text, or the
            // exception message when that text is empty.
            if (!risposta.IsSuccessStatusCode)
            {
                return fallimento(MessaggioErrore(risposta));
            }
            try
            {
                return new QuavoNorSerializer().Deserialize<T>(risposta);
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, GetType().Name + " Funzione Leggi " + risposta.Request?.Resource, ex.StackTrace);
                var messaggio = AppResources.WebApiHelper_ErrorIntheRequest;
                return fallimento(string.IsNullOrEmpty(messaggio) ? ex.Message : messaggio);
            }
        }

        private async Task<byte[]> Scarica(string metodo, object corpo)
        {
            var risposta = await Richiesta(metodo, corpo).ConfigureAwait(false);
            // Raw bytes of a 2xx response, or null for any failure, so callers of the download
            // members see null without the reason.
            return risposta.IsSuccessStatusCode ? risposta.RawBytes : null;
        }

        /// <summary>
        /// Testo dell'errore: {"Message":"..."} del server, altrimenti il motivo della mancata risposta.
        /// </summary>
        private string MessaggioErrore(RestResponse risposta)
        {
            // Example: a body {"Message":"Not found"} gives "Not found", and
            // {"error_description":"x"} gives "x". An empty body with status 0 gives the
            // connection-issues text; with any other status it gives the unknown-error text. Only
            // when that resource text is also empty does the message fall back to ErrorMessage, or
            // to the status name such as "NotFound".
            var messaggio = LeggiCampo(risposta.Content, "Message") ?? LeggiCampo(risposta.Content, "error_description");
            if (string.IsNullOrEmpty(messaggio))
            {
                messaggio = risposta.StatusCode == 0 ? AppResources.WebApiHelper_ConnectionIssues : AppResources.WebApiHelper_UnkownError;
            }
            if (string.IsNullOrEmpty(messaggio))
            {
                messaggio = risposta.ErrorMessage ?? risposta.StatusCode.ToString();
            }
            return messaggio;
        }

        private static JObject LeggiJObject(string contenuto)
        {
            try
            {
                // Empty content, or text that is not a JSON object (a JSON array, HTML, plain
                // text), gives null instead of throwing, because those parse failures are
                // JsonException.
                return string.IsNullOrEmpty(contenuto) ? null : JObject.Parse(contenuto);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string LeggiCampo(string contenuto, string campo)
        {
            // GetValue matches the property name exactly, case included. A non-string value, such
            // as a number, comes back as its JSON text.
            return LeggiJObject(contenuto)?.GetValue(campo)?.ToString();
        }
        #endregion

        #region Login e token

        private const string TOKEN_ROUTE = "token";

        /// <summary>
        /// Null arguments are sent as empty strings, so the request always carries all three
        /// fields.
        /// </summary>
        public async Task<Tuple<HttpStatusCode, string, JObject>> LoginAccess(string username, string password)
        {
            var parametri = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("grant_type", GRANT_TYPE),
                new KeyValuePair<string, object>("username", username ?? string.Empty),
                new KeyValuePair<string, object>("password", password ?? string.Empty)
            };
            var baseUrl = StaticConf.SyncServiceNames.ServerAPI;
            // Goes through Esegui but not Richiesta. The address is always ServerAPI plus "token",
            // not the Init address, and no token is sent, so a login works before Init and before
            // any token exists.
            var risposta = await Esegui(() => DoRequest(baseUrl, TOKEN_ROUTE, parametri, null)).ConfigureAwait(false);
            return RispostaAccesso(risposta);
        }

        public async Task<Tuple<HttpStatusCode, string, JObject>> PreLoginAccess(string username)
        {
            // Anonymous, like LoginAccess, but it uses the Init address and a JSON body.
            var risposta = await Richiesta(nameof(PreLoginAccess), new { username }, true).ConfigureAwait(false);
            return RispostaAccesso(risposta);
        }

        /// <summary>
        /// Stato HTTP, messaggio ("error: error_description" se la richiesta è rifiutata) e corpo JSON.
        /// </summary>
        private Tuple<HttpStatusCode, string, JObject> RispostaAccesso(RestResponse risposta)
        {
            // 400: {"error":"invalid_grant"|"password_expired","error_description":"..."}
            var corpo = LeggiJObject(risposta.Content);
            var messaggio = string.Empty;
            // Example: a 400 with error "password_expired" and error_description "Expired" gives
            // "password_expired: Expired". With error only, it gives "password_expired". With no
            // error field, the text comes from MessaggioErrore. On 200 the message stays empty and
            // the parsed body is returned for the caller to save.
            if (risposta.StatusCode != HttpStatusCode.OK)
            {
                var errore = corpo?.GetValue("error")?.ToString();
                var descrizione = corpo?.GetValue("error_description")?.ToString();
                messaggio = string.IsNullOrEmpty(errore)
                    ? MessaggioErrore(risposta)
                    : (string.IsNullOrEmpty(descrizione) ? errore : errore + ": " + descrizione);
            }
            return new Tuple<HttpStatusCode, string, JObject>(risposta.StatusCode, messaggio, corpo);
        }

        /// <summary>
        /// Verifica il token; se non è più valido rifà il login con le credenziali salvate.
        /// </summary>
        public async Task<bool> CheckTokenValidity()
        {
            // No request is made while the saved flag says the app is not supported.
            if (AppManager.Instance.JustUserPreferences.IsAppSupported == false)
            {
                OnAppNotSupportedInvoked?.Invoke(false, false, true);
                return false;
            }

            var risposta = await Richiesta(nameof(CheckTokenValidity), null).ConfigureAwait(false);
            // Needs both 200 and a body that reads as true. A 200 whose body is false or
            // unreadable falls through to RefreshToken, as a 401 does.
            if (risposta.StatusCode == HttpStatusCode.OK && Leggi(risposta, _ => false))
            {
                return true;
            }
            // Any other status, including 0 from a failed connection and any 5xx, ends here
            // without trying a new login.
            if (risposta.StatusCode != HttpStatusCode.OK && risposta.StatusCode != HttpStatusCode.Unauthorized)
            {
                OnTokenValidityMessage?.Invoke(false, AppResources.JustViewModelBase_ConnectionIssues);
                return false;
            }
            return await RefreshToken().ConfigureAwait(false);
        }

        /// <summary>
        /// Nuovo token con le credenziali salvate (il server non rilascia refresh_token).
        /// </summary>
        public async Task<bool> RefreshToken()
        {
            var username = AppManager.Instance.SyncPropertiesJust.HTTPUser;
            var password = AppManager.Instance.SyncPropertiesJust.HTTPPassword;
            // With no saved username there is nothing to log in with: it returns false without
            // raising any event.
            if (string.IsNullOrEmpty(username))
            {
                return false;
            }

            var risposta = await LoginAccess(username, password).ConfigureAwait(false);
            // Success needs 200 and a parsed JSON body. That body goes to SaveSyncProperties
            // together with the credentials, and the user preferences are saved after it.
            if (risposta.Item1 == HttpStatusCode.OK && risposta.Item3 != null)
            {
                AppManager.Instance.AppUtilities.SaveSyncProperties(risposta.Item3, username, password);
                AppManager.Instance.AppUtilities.SaveUserPrefs();
                return true;
            }

            if (risposta.Item1 == HttpStatusCode.BadRequest)
            {
                // Sessione terminata: password scaduta o credenziali non più valide (es. password cambiata altrove)
                var errore = risposta.Item3?.GetValue("error")?.ToString();
                var descrizione = risposta.Item3?.GetValue("error_description")?.ToString();
                // Example: error "password_expired" sends that code itself as the message, so the
                // login flow can tell an expired password apart. Any other 400 sends
                // error_description, or the credential-error text when that is empty.
                OnTokenValidityMessage?.Invoke(true, errore == "password_expired" ? errore
                    : (string.IsNullOrEmpty(descrizione) ? AppResources.JustViewModelBase_LoginCredentialError : descrizione));
            }
            else
            {
                // Any status other than 200 or 400, including 0 when there is no connection, is
                // reported as a connection problem with the first argument false.
                OnTokenValidityMessage?.Invoke(false, AppResources.JustViewModelBase_ConnectionIssues);
            }
            return false;
        }
        #endregion

        #region Account

        public Task<string> CheckNomeUtente(string LoginUtente)
        {
            // On failure the error message itself is returned as the string, so success and
            // failure share one type and callers tell them apart by content.
            return Chiama(nameof(CheckNomeUtente), new { LoginUtente }, m => m, true);
        }

        public Task<Tuple<string, string>> RegistrationFunction(string incaricata, DateTime birthDate)
        {
            // Failure returns (message, null).
            return Chiama(nameof(RegistrationFunction), new { incaricata, birthDate },
                m => new Tuple<string, string>(m, null), true);
        }

        public Task<string> RegistrationWithCodeFunction(string username, string codRegistrazione, string password, string confirm, string eldaTiaCode)
        {
            return Chiama(nameof(RegistrationWithCodeFunction), new { username, codRegistrazione, password, confirm, eldaTiaCode }, m => m, true);
        }

        /// <summary>
        /// Anonima: si usa anche al login con password scaduta, quando il token non c'è ancora.
        /// </summary>
        public Task<string> ChangePassword(string username, string oldPassword, string newPassword, string confirmPassword)
        {
            return Chiama(nameof(ChangePassword), new { username, oldPassword, newPassword, confirmPassword }, m => m, true);
        }

        public Task<string> ResetPasswordUsername(string codInc, string dataNascita)
        {
            return Chiama(nameof(ResetPasswordUsername), new { codInc, dataNascita }, m => m, true);
        }

        public Task<Tuple<bool, string>> ResetPasswordCodReset(string codInc, string dataNascita, string resetCode, string newPassword, string confirmPassword)
        {
            // Failure returns (false, message).
            return Chiama(nameof(ResetPasswordCodReset), new { codInc, dataNascita, resetCode, newPassword, confirmPassword },
                m => new Tuple<bool, string>(false, m), true);
        }

        public void RegisterDevice()
        {
            // The task is discarded, so no caller sees the result. A status of 0 or 5xx still
            // raises OnSyncAborted through Esegui.
            _ = Richiesta(nameof(RegisterDevice), null);
        }

        public Task<Tuple<bool, string>> DeleteAccount()
        {
            return Chiama(nameof(DeleteAccount), null, m => new Tuple<bool, string>(false, m));
        }

        public Task<string> GetUserPhotoImage()
        {
            // The cast to string selects the fixed-value overload of Chiama, so failure returns
            // null.
            return Chiama<string>(nameof(GetUserPhotoImage), null, (string)null);
        }

        /// <summary>
        /// Item1 messaggio di errore, Item2 app supportata, Item3 logout necessario, Item4 refresh del token necessario.
        /// L'esito viene salvato in IsAppSupported.
        /// </summary>
        public async Task<Tuple<string, bool, bool, bool>> GetVersioneAppSupportata(bool progressBarEnabled = false)
        {
            // Failure returns (message, true, false, false): an unreachable server leaves the app
            // treated as supported, with no logout or token refresh.
            var risultato = await Chiama(nameof(GetVersioneAppSupportata), new { progressBarEnabled },
                m => new Tuple<string, bool, bool, bool>(m, true, false, false), true).ConfigureAwait(false);
            // Only a result with an empty message updates IsAppSupported, so a failed check keeps
            // the previous saved value.
            if (risultato != null && string.IsNullOrEmpty(risultato.Item1))
            {
                AppManager.Instance.JustUserPreferences.IsAppSupported = risultato.Item2;
            }
            return risultato;
        }

        public string CloudApiUrl(string codAzi, string codInc, string livello)
        {
            // Synchronous: it calls DoRequestBodyJSON directly, outside Esegui. It blocks the
            // caller, an exception from the request reaches the caller, and OnSyncAborted is never
            // raised. Failure returns an empty string.
            var risposta = DoRequestBodyJSON(_baseUrl, nameof(CloudApiUrl), new { codAzi, codInc, livello }, AccessToken);
            return Leggi(risposta, _ => string.Empty);
        }

        public string GetListQueueDefault()
        {
            // Serialises ListQueue as it is at this moment; an empty queue gives "[]".
            return JsonConvert.SerializeObject(ListQueue);
        }

        public async Task<Tuple<bool, string>> UploadDatabase(string dbPath)
        {
            var nomeFile = Path.GetFileName(dbPath);
            // The whole upload is reported as one step: start with 1, then an update of 1 once the
            // request ends.
            OnUploadProgressStart?.Invoke(nomeFile, 1);

            byte[] buffer;
            // Il database è aperto dall'app: lettura condivisa
            using (var fs = new FileStream(dbPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var ms = new MemoryStream())
            {
                // The whole file is copied into memory before the request, so the upload carries
                // the database as it was at this moment.
                fs.CopyTo(ms);
                buffer = ms.ToArray();
            }

            var parametri = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(dbPath), dbPath),
                new KeyValuePair<string, object>("file", buffer)
            };
            // The file path goes as a text field named dbPath, next to the file bytes.
            var risposta = await Invia(nameof(UploadDatabase), parametri).ConfigureAwait(false);

            OnUploadProgressUpdate?.Invoke(nomeFile, 1);
            // The end event is raised whatever the outcome, so progress display closes on failure
            // too.
            OnUploadProgressEnd?.Invoke();
            return Leggi(risposta, m => new Tuple<bool, string>(false, m));
        }

        public Task<HomeDataModel> GetHomeData()
        {
            return Chiama<HomeDataModel>(nameof(GetHomeData), null, (HomeDataModel)null);
        }
        #endregion

        #region Eventi

        public Task<Tuple<string, string>> PostSaveEvent(Evento ev)
        {
            // Failure puts the message in Item2 and leaves Item1 empty.
            return Chiama(nameof(PostSaveEvent), new { ev }, m => new Tuple<string, string>(string.Empty, m));
        }

        public Task<string> PostCheckEvent(Evento ev)
        {
            // Failure is returned as JSON text, a serialised RootObject with ErrorMessage set,
            // instead of the plain message.
            return Chiama(nameof(PostCheckEvent), new { ev }, m => JsonConvert.SerializeObject(new RootObject { ErrorMessage = m }));
        }

        public Task<RestResponse> PostSaveAutoBeep(EventoPartecipanti e)
        {
            // Returns the raw RestResponse; the caller reads its status and content itself.
            return Richiesta(nameof(PostSaveAutoBeep), new { e });
        }

        public Task<List<InvitiAdEventoModel>> InvitiAdEvento()
        {
            // List members here fail either to null or to an empty list, depending on the member;
            // this one returns null.
            return Chiama<List<InvitiAdEventoModel>>(nameof(InvitiAdEvento), null, (List<InvitiAdEventoModel>)null);
        }

        public Task<bool> PostConfermaPartecipazione(Guid? COD_EVENTO, int STATO)
        {
            // Failure returns false, the same value the server can send for a refused
            // confirmation.
            return Chiama(nameof(PostConfermaPartecipazione), new { COD_EVENTO, STATO }, false);
        }

        public Task<List<EventiEliminatoModels>> GetRecuperaTuttiEventiAz(int take, int skip)
        {
            return Chiama<List<EventiEliminatoModels>>(nameof(GetRecuperaTuttiEventiAz), new { take, skip }, (List<EventiEliminatoModels>)null);
        }

        public Task<bool> PostConvocaPartecipanti(Guid? COD_EVENTO, string COD_AG)
        {
            return Chiama(nameof(PostConvocaPartecipanti), new { COD_EVENTO, COD_AG }, false);
        }

        public Task<List<RecoverAgenteModel>> GetMonitorConvocazioni(Guid? COD_EVENTO)
        {
            // Failure returns an empty list, so the screen shows no rows instead of handling null.
            return Chiama<List<RecoverAgenteModel>>(nameof(GetMonitorConvocazioni), new { COD_EVENTO }, new List<RecoverAgenteModel>());
        }

        public Task<List<RecoverAgenteModel>> PostRecuperaAG()
        {
            return Chiama<List<RecoverAgenteModel>>(nameof(PostRecuperaAG), null, (List<RecoverAgenteModel>)null);
        }

        public Task<List<EventoVicinanzeModel>> GetEventiVicinanze(decimal lat, decimal lng)
        {
            return Chiama<List<EventoVicinanzeModel>>(nameof(GetEventiVicinanze), new { lat, lng }, new List<EventoVicinanzeModel>());
        }

        public Task<List<HotelsAutorizzatiModel>> GetHotels()
        {
            return Chiama<List<HotelsAutorizzatiModel>>(nameof(GetHotels), null, (List<HotelsAutorizzatiModel>)null);
        }

        public Task<List<TipoEvento>> GetTipologie()
        {
            return Chiama<List<TipoEvento>>(nameof(GetTipologie), null, (List<TipoEvento>)null);
        }

        public Task<BeepateRicevuteContatoriEventoModel> RecuperaBeepateContatoriEvento(string COD_AZI, Guid? COD_EVENTO, Guid? COD_EVENTO_SERVER)
        {
            return Chiama<BeepateRicevuteContatoriEventoModel>(nameof(RecuperaBeepateContatoriEvento), new { COD_AZI, COD_EVENTO, COD_EVENTO_SERVER }, (BeepateRicevuteContatoriEventoModel)null);
        }
        #endregion

        #region Vendite speciali

        public Task<List<VenditeSpecialiAttiveTotali>> GetAvailableSpecialSales(bool loadClosedVS)
        {
            // loadClosedVS is passed to the server, which decides whether closed sales are also
            // listed.
            return Chiama<List<VenditeSpecialiAttiveTotali>>(nameof(GetAvailableSpecialSales), new { loadClosedVS }, (List<VenditeSpecialiAttiveTotali>)null);
        }

        public Task<JObject> PostPrenotaVenditaSpeciale(string COD_AZI, string SIGLA, int numero, string dateSettimana)
        {
            // Returns the server's reply as a raw JObject for the caller to read; null on failure.
            return Chiama<JObject>(nameof(PostPrenotaVenditaSpeciale), new { COD_AZI, SIGLA, numero, dateSettimana }, (JObject)null);
        }

        public Task<JObject> PostAnnullaVenditaSpeciale(string COD_AZI, string SIGLA, string dateSettimana)
        {
            return Chiama<JObject>(nameof(PostAnnullaVenditaSpeciale), new { COD_AZI, SIGLA, dateSettimana }, (JObject)null);
        }

        /// <summary>
        /// -1 = richiesta fallita
        /// </summary>
        public Task<int> GetVenditeSpecialiSaldo(string COD_VSP, string SETTIMANA)
        {
            return Chiama(nameof(GetVenditeSpecialiSaldo), new { COD_VSP, SETTIMANA }, -1);
        }

        public Task<string> GetCurrentWeek()
        {
            return Chiama<string>(nameof(GetCurrentWeek), null, (string)null);
        }
        #endregion

        #region Reclutamenti

        public Task<byte[]> DownloadDocumentoReclutamento(string codTipoDoc, Guid guidReclutamento)
        {
            // Returns the document's raw bytes, or null when the download fails.
            return Scarica(nameof(DownloadDocumentoReclutamento), new { codTipoDoc, guidReclutamento });
        }

        public Task<List<DocumentoReclutaNonValido>> DownloadDocumentiReclutaNonValidi(Guid guidReclutamento)
        {
            return Chiama<List<DocumentoReclutaNonValido>>(nameof(DownloadDocumentiReclutaNonValidi), new { guidReclutamento }, (List<DocumentoReclutaNonValido>)null);
        }

        public Task<Tuple<string, string>> GetStatoReclutamento(Guid guidReclutamento)
        {
            return Chiama<Tuple<string, string>>(nameof(GetStatoReclutamento), new { guidReclutamento }, (Tuple<string, string>)null);
        }

        public Task<List<ReclutamentiTipoDocumentoSync>> GetElencoTipologiaDocumento(string tipoUso, bool disponibileApp)
        {
            return Chiama<List<ReclutamentiTipoDocumentoSync>>(nameof(GetElencoTipologiaDocumento), new { tipoUso, disponibileApp }, (List<ReclutamentiTipoDocumentoSync>)null);
        }

        public Task<ReclutamentiDocumento> GetTipologiaDocumento(string codTipoDoc)
        {
            return Chiama<ReclutamentiDocumento>(nameof(GetTipologiaDocumento), new { codTipoDoc }, (ReclutamentiDocumento)null);
        }

        public Task<List<ReclutamentoStato>> RecuperaListStatoReclutamento(ReclutamentiStatiSync listGuidReclutamenti)
        {
            // The whole state request is sent as one body property; failure returns an empty list.
            return Chiama<List<ReclutamentoStato>>(nameof(RecuperaListStatoReclutamento), new { listGuidReclutamenti }, new List<ReclutamentoStato>());
        }

        public Task<List<DocumentoScartato>> RecuperaTipoDocumentiNonValidi(Guid guidReclutamento)
        {
            return Chiama<List<DocumentoScartato>>(nameof(RecuperaTipoDocumentiNonValidi), new { guidReclutamento }, (List<DocumentoScartato>)null);
        }

        public async Task<Tuple<bool, string>> UploadSingoloDocumentoGenerico(string json, byte[] buffer, string checksum, string fileName)
        {
            // Null arguments are sent as empty strings and an empty byte array, so every multipart
            // field is always present.
            var parametri = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(json), json ?? string.Empty),
                new KeyValuePair<string, object>(nameof(checksum), checksum ?? string.Empty),
                new KeyValuePair<string, object>(nameof(fileName), fileName ?? string.Empty),
                new KeyValuePair<string, object>("file", buffer ?? new byte[0])
            };
            var risposta = await Invia(nameof(UploadSingoloDocumentoGenerico), parametri).ConfigureAwait(false);
            // Success deserialises the reply into (bool, string); failure returns (false,
            // message).
            return Leggi(risposta, m => new Tuple<bool, string>(false, m));
        }

        public Task<bool> UploadDatiAnagraficiReclutamento(Reclutamento recluta)
        {
            return Chiama(nameof(UploadDatiAnagraficiReclutamento), new { recluta }, false);
        }

        public Task<List<ReclutamentoDocumentoConStatoReclutamentoModel>> RecuperaDocumentiReclutamento(Guid guidReclutamento)
        {
            return Chiama<List<ReclutamentoDocumentoConStatoReclutamentoModel>>(nameof(RecuperaDocumentiReclutamento), new { guidReclutamento }, new List<ReclutamentoDocumentoConStatoReclutamentoModel>());
        }
        #endregion

        #region Clienti, ordini, tratte, appuntamenti

        public Task<List<AdvancedSearchClienteModel>> AdvancedSearchClienti(List<KeyValuePair<string, object>> searchParams)
        {
            return Chiama<List<AdvancedSearchClienteModel>>(nameof(AdvancedSearchClienti), new { searchParams }, (List<AdvancedSearchClienteModel>)null);
        }

        public Task<List<ProdottoTavolettaModel>> GetProdottiTavoletta()
        {
            return Chiama<List<ProdottoTavolettaModel>>(nameof(GetProdottiTavoletta), null, (List<ProdottoTavolettaModel>)null);
        }

        public Task<bool> EliminaPropostaOrdine(Guid idPartecipante, Guid idParty)
        {
            return Chiama(nameof(EliminaPropostaOrdine), new { idPartecipante, idParty }, false);
        }

        public Task<List<ClientItem>> GetCustomerPurchasedItems(Guid idCustomer, int? take, int? skip)
        {
            // Completes before returning, as described on Completa. Failure returns an empty list,
            // so the caller reads zero rows.
            return Completa(Chiama<List<ClientItem>>(nameof(GetCustomerPurchasedItems), new { idCustomer, take, skip }, new List<ClientItem>()));
        }

        public Task<int> GetCustomerPurchasedPartiesCountAsync(Guid idCustomer)
        {
            // Completes before returning; failure returns 0.
            return Completa(Chiama(nameof(GetCustomerPurchasedPartiesCountAsync), new { idCustomer }, 0));
        }

        public Task<List<Order>> GetOrdersItemsAsync(string codInc, int? take, int? skip)
        {
            // take and skip select one page; null for both leaves the paging to the server.
            return Completa(Chiama<List<Order>>(nameof(GetOrdersItemsAsync), new { codInc, take, skip }, new List<Order>()));
        }

        public Task<int> GetOrdersCountAsync(string codInc)
        {
            return Completa(Chiama(nameof(GetOrdersCountAsync), new { codInc }, 0));
        }

        public Task<Dictionary<bool, string>> EliminaOrdine(string codAzi, string codInc, string codWeek, bool onlyOrder)
        {
            // Failure returns a dictionary with a single entry, false mapped to the message.
            return Chiama(nameof(EliminaOrdine), new { codAzi, codInc, codWeek, onlyOrder },
                m => new Dictionary<bool, string> { { false, m } });
        }

        public Task<ConfermaTratteResponseModel> GetTratte()
        {
            return Chiama<ConfermaTratteResponseModel>(nameof(GetTratte), null, (ConfermaTratteResponseModel)null);
        }

        public Task<CopyTratteResponseModel> CopiaTratte(string weekToCopy)
        {
            return Chiama<CopyTratteResponseModel>(nameof(CopiaTratte), new { weekToCopy }, (CopyTratteResponseModel)null);
        }

        public Task<ConfirmTratteResponseModel> ConfirmTratte(ConfirmTratteRequestModel requestModel)
        {
            return Chiama<ConfirmTratteResponseModel>(nameof(ConfirmTratte), new { requestModel }, (ConfirmTratteResponseModel)null);
        }

        public Task<bool> DeleteAppointment(Guid appointmentID)
        {
            return Chiama(nameof(DeleteAppointment), new { appointmentID }, false);
        }

        public Task<bool> UpdateAppointment(Appuntamento appointment)
        {
            return Chiama(nameof(UpdateAppointment), new { appointment }, false);
        }

        public Task<bool> CreateAppointment(Appuntamento appointment)
        {
            return Chiama(nameof(CreateAppointment), new { appointment }, false);
        }
        #endregion

        #region Notifiche

        public Task<int> GetUserCountNotificationToRead()
        {
            // Failure returns 0, so the badge shows no unread notifications.
            return Chiama(nameof(GetUserCountNotificationToRead), null, 0);
        }

        public Task<List<UserNotificationModel>> GetUserNotifications()
        {
            return Chiama<List<UserNotificationModel>>(nameof(GetUserNotifications), null, new List<UserNotificationModel>());
        }

        public Task<bool> SetUserNotificationState(Guid notificationId, bool alreadyRead)
        {
            return Chiama(nameof(SetUserNotificationState), new { notificationId, alreadyRead }, false);
        }

        public Task<bool> DeleteUserNotifications(Guid notificationId)
        {
            return Chiama(nameof(DeleteUserNotifications), new { notificationId }, false);
        }
        #endregion

        #region Individuazioni

        public Task<int> GetCountIndividuazioniToManage()
        {
            return Chiama(nameof(GetCountIndividuazioniToManage), null, 0);
        }

        public Task<int> GetCountMaxLoad()
        {
            return Chiama(nameof(GetCountMaxLoad), null, 0);
        }

        public Task<List<Individuazioni>> GetIndividuazioni(string indiID, int? take, int? skip)
        {
            // Completes before returning, because a lead push waits for it on the UI thread, as
            // described on Completa. Failure returns an empty list.
            return Completa(Chiama<List<Individuazioni>>(nameof(GetIndividuazioni), new { indiID, take, skip }, new List<Individuazioni>()));
        }

        public Task<List<IndividuazioniAssign>> GetIndividuazioniAG(string individuazioneID)
        {
            return Chiama<List<IndividuazioniAssign>>(nameof(GetIndividuazioniAG), new { individuazioneID }, new List<IndividuazioniAssign>());
        }

        public Task<List<IndividuazioniNotes>> GetIndividuazioniNotes(string individuazioneID)
        {
            return Chiama<List<IndividuazioniNotes>>(nameof(GetIndividuazioniNotes), new { individuazioneID }, new List<IndividuazioniNotes>());
        }

        public Task<bool> PostIndividuazioniNota(IndividuazioniNotes nota)
        {
            // Completes before returning, because the note screen waits on the store's result on
            // the UI thread.
            return Completa(Chiama(nameof(PostIndividuazioniNota), new { nota }, false));
        }

        public Task<bool> PutIndividuazioniNota(string notaID, IndividuazioniNotes nota)
        {
            return Completa(Chiama(nameof(PutIndividuazioniNota), new { notaID, nota }, false));
        }

        public Task<bool> DeleteIndividuazioniNota(string notaID)
        {
            // Unlike the note post and put, the delete is not forced to complete before returning.
            return Chiama(nameof(DeleteIndividuazioniNota), new { notaID }, false);
        }

        public Task<bool> PutIndividuazioni(string indiID, Individuazioni indi)
        {
            return Chiama(nameof(PutIndividuazioni), new { indiID, indi }, false);
        }
        #endregion

        #region Miei documenti

        public Task<byte[]> DownloadFile(Guid id)
        {
            // Returns the file's raw bytes, or null on any failure.
            return Scarica(nameof(DownloadFile), new { id });
        }

        public Task<byte[]> DownloadImageProfile(string codAzi, string codInc)
        {
            // Returns the profile image bytes, or null when there is none or the request fails.
            return Scarica(nameof(DownloadImageProfile), new { codAzi, codInc });
        }

        public Task<List<MieiDocumenti>> GetFilesDirectoriesMieiDocumenti(string cartellaID)
        {
            return Chiama<List<MieiDocumenti>>(nameof(GetFilesDirectoriesMieiDocumenti), new { cartellaID }, new List<MieiDocumenti>());
        }

        public Task<bool> PostDocumentiLog(Guid? idFile, string pathFile, string tipoOperazione, string testoRicerca)
        {
            return Chiama(nameof(PostDocumentiLog), new { idFile, pathFile, tipoOperazione, testoRicerca }, false);
        }
        #endregion

        #region Survey

        public Task<List<Survey>> GetSurveys(bool isAdmin)
        {
            return Chiama<List<Survey>>(nameof(GetSurveys), new { isAdmin }, new List<Survey>());
        }

        public Task<bool> PutSurvey(string surveyID, Survey survey)
        {
            return Chiama(nameof(PutSurvey), new { surveyID, survey }, false);
        }

        public Task<SurveyQuestionStateResponseModel> StartStopSurvey(SurveyStartRequestModel startRequest, bool isStart)
        {
            // isStart selects starting or stopping on the server with the same request model;
            // failure returns null.
            return Chiama<SurveyQuestionStateResponseModel>(nameof(StartStopSurvey), new { startRequest, isStart }, (SurveyQuestionStateResponseModel)null);
        }
        #endregion

        #region Meeting

        public Task<List<Meeting>> GetMeeting(string id)
        {
            return Chiama<List<Meeting>>(nameof(GetMeeting), new { id }, new List<Meeting>());
        }

        public Task<bool> PostMeeting(Meeting meeting)
        {
            return Chiama(nameof(PostMeeting), new { meeting }, false);
        }

        public Task<bool> PutMeeting(string meetingId, Meeting meeting)
        {
            // Failure returns false; the reason is not passed on to the caller.
            return Chiama(nameof(PutMeeting), new { meetingId, meeting }, false);
        }
        #endregion
    }
}
