/*
 * Wraps a SignalR hub connection for live surveys and turns hub traffic into plain .NET events.
 * The constructor builds one connection with automatic reconnect and maps both the connection's
 * life cycle and the hub's server-to-client messages onto those events. Connect starts the
 * connection and then calls Register with the device info; a reconnect calls Register again.
 * CheckSurvey sends a request to the hub, and Disconnect stops the connection. Failures in these
 * calls go to OnError instead of being thrown to the caller.
 */
using Microsoft.AspNetCore.SignalR.Client;

namespace EldaTia.App.Core.SignalR
{
    /// <summary>
    /// Connessione all'hub dei sondaggi: si registra con i dati del dispositivo e riceve domande e risposte.
    /// Gli eventi arrivano fuori dal thread della UI.
    /// </summary>
    public class SurveyClient
    {
        #region Constructor

        /// <summary>
        /// _info is kept for every later Register call. All handlers are attached here, before any
        /// StartAsync, so no hub message arrives before its handler exists.
        /// </summary>
        public SurveyClient(string hubUrl, SurveyClientInfoModel info)
        {
            _info = info;
            _connection = new HubConnectionBuilder()
                .WithUrl(hubUrl)
                .WithAutomaticReconnect()
                .Build();

            // A reconnect attempt is reported through OnConnecting, so subscribers get the same
            // event for a first connect and for a reconnect.
            _connection.Reconnecting += ex =>
            {
                OnConnecting?.Invoke();
                return Task.CompletedTask;
            };
            // If registering again fails, OnError is raised and OnReconnected is skipped.
            _connection.Reconnected += async connectionId =>
            {
                // Nuova connessione sull'hub: ci si registra di nuovo
                try
                {
                    await Register();
                    OnReconnected?.Invoke();
                }
                catch (Exception ex)
                {
                    OnError?.Invoke(ex);
                }
            };
            // Closed fires after StopAsync or after automatic reconnect gives up. ex is null for a
            // normal stop, so OnError fires only when an error closed the connection, while
            // OnDisconnected fires in both cases.
            _connection.Closed += ex =>
            {
                if (ex != null)
                {
                    OnError?.Invoke(ex);
                }
                OnDisconnected?.Invoke();
                return Task.CompletedTask;
            };

            // Messaggi server -> client
            _connection.On<SurveyQuestion>("LoadQuestion", question => OnLoadQuestion?.Invoke(question));
            _connection.On<string>("NoQuestion", url => OnNoQuestion?.Invoke(url));
            _connection.On<string>("StopQuestion", url => OnStopQuestion?.Invoke(url));
            // The generic argument order must match the values the hub sends for
            // "ReceiveResponse"; they are passed on to OnReceiveResponse in that same order.
            _connection.On<Guid, int, string, string, int>("ReceiveResponse",
                (surveyId, prog, codAzi, codInc, numDest) => OnReceiveResponse?.Invoke(surveyId, prog, codAzi, codInc, numDest));
        }
        #endregion

        #region Properties

        private readonly HubConnection _connection;
        private readonly SurveyClientInfoModel _info;

        /// <summary>
        /// True only in the Connected state. Connecting and Reconnecting count as not connected, so
        /// CheckSurvey does nothing during a reconnect.
        /// </summary>
        public bool isConnected => _connection.State == HubConnectionState.Connected;
        #endregion

        #region Events

        public event Action OnConnecting;
        public event Action OnConnected;
        public event Action OnReconnected;
        public event Action OnDisconnected;
        public event Action<Exception> OnError;
        public event Action<string> OnNoQuestion;
        public event Action<string> OnStopQuestion;
        public event Action<SurveyQuestion> OnLoadQuestion;
        /// <summary>
        /// Una risposta ricevuta: id del sondaggio, progressivo della domanda, azienda, incaricata, numero di destinatari.
        /// </summary>
        public event Action<Guid, int, string, string, int> OnReceiveResponse;
        #endregion

        #region Methods

        /// <summary>
        /// Connessione all'hub e registrazione ("Register")
        /// </summary>
        public async Task Connect()
        {
            // Any state other than Disconnected (connecting, connected, reconnecting) makes
            // Connect a no-op, so a second call starts no second attempt. StartAsync itself throws
            // when the connection is not Disconnected.
            if (_connection.State != HubConnectionState.Disconnected)
            {
                return;
            }

            try
            {
                OnConnecting?.Invoke();
                // Register runs only after StartAsync completes. If either one throws, OnConnected
                // is not raised and the exception goes to OnError.
                await _connection.StartAsync();
                await Register();
                OnConnected?.Invoke();
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        /// <summary>
        /// Chiede all'hub la domanda aperta: risponde con "LoadQuestion" oppure "NoQuestion".
        /// </summary>
        public async Task CheckSurvey()
        {
            // Without a live connection the request is dropped, and no event is raised.
            if (!isConnected)
            {
                return;
            }

            try
            {
                await _connection.InvokeAsync("CheckSurvey");
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        public void Disconnect()
        {
            try
            {
                // Blocks the calling thread until the stop completes; the Closed handler then
                // raises OnDisconnected.
                _connection.StopAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex);
            }
        }

        /// <summary>
        /// Returns the task without awaiting it, so a failure surfaces inside the caller's try
        /// block: Connect or the Reconnected handler.
        /// </summary>
        private Task Register()
        {
            return _connection.InvokeAsync("Register", _info);
        }
        #endregion
    }
}
