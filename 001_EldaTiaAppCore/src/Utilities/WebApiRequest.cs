using RestSharp;

using RestSharp.Authenticators.OAuth2;
using System.Globalization;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Helpers;
using MvvmCross;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Types;

namespace EldaTia.App.Core.Utilities
{
    /// <summary>
    /// Chiamate API RESTful
    /// </summary>
    public class WebApiRequest : IWebApiRequest
    {
        #region Constructor

        /// <summary>
        /// The constructor takes no arguments. Call Init before any overload that relies on the
        /// stored URL, because until then that URL is null.
        /// </summary>
        public WebApiRequest()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Init del servizio
        /// </summary>
        /// <param name="webApiUrl"></param>
        /// <param name="webApiUser"></param>
        public virtual void Init(string webApiUrl, string webApiUser = null)
        {
            _webApiUrl = webApiUrl;
            _webApiUser = webApiUser;
        }

        protected const string GRANT_TYPE = "password";
        private string _webApiUrl;
        private string _webApiUser;
        private string _currentAppVersion;
        private string _deviceType;
        private string _deviceId;
        private string _platformVersion;
        private string _deviceModel;
        private ExDeviceInfo _deviceInfo;
        #endregion

        #region Private methodsFunction
        /// <summary>
        /// Imposta le intestazioni per tutte le richieste rest
        /// </summary>
        /// <returns></returns>
        private RestRequest GetRestRequest(string request, RestSharp.Method modalita)
        {
            // A new request object is built on every call, so the headers added below are set once
            // per request and never carry over between calls.
            var result = new RestRequest(request, modalita);

            // Device information is resolved from the IoC container on every request instead of
            // being cached. The headers therefore reflect the service's current values, including
            // a token that may appear after startup.
            var di = Mvx.IoCProvider.Resolve<IDeviceInformationService>();
                result.AddHeader("X-AppLanterexInfo", di.AppVersion);
                result.AddHeader("X-AppLanterexDevice", di.Platform.ToString());
                // The device id header is added only when a token exists. Requests made before
                // that go out without it.
                if (di.Token != null)
                {
                    result.AddHeader("X-AppLanterexDeviceid", di.Token);
                }
                result.AddHeader("X-AppLanterexPlatformVersion", di.Platform.ToString());
                result.AddHeader("X-AppLanterexDeviceModel", di.Model);

                result.AddHeader("X-AppLanterexDeviceExIdiom", di.Idiom.ToString());
                result.AddHeader("X-AppLanterexDeviceExManufacturer", di.Manufacturer);
                result.AddHeader("X-AppLanterexDeviceExModel", di.Model);
                result.AddHeader("X-AppLanterexDeviceExPlatform", di.Platform.ToString());
                result.AddHeader("X-AppLanterexDeviceExVersion", di.Version);

            // Accept-Language is taken from the local culture on each request, so a culture change
            // on the device affects the next call.
            result.AddHeader("Accept-Language", new HttpHeadersUtils().GetLocalCulture());

            // JSON is the body format. Bodies added with AddJsonBody go through the serializer
            // configured on the client.
            result.RequestFormat = DataFormat.Json;
            return result;
        }

        /// <summary>
        /// A new client is built for every call. The bearer authenticator is attached only for a
        /// non-null token, so a null token produces an unauthenticated call.
        /// </summary>
        private RestClient GetRestClient(string baseUrl, string accessToken)
        {
            var options = new RestClientOptions(baseUrl);
            if (accessToken != null)
            {
                options.Authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(accessToken, TOKEN_TYPE);
            }
            // The user agent is replaced only when Init received a user. Otherwise the library
            // default is kept.
            if (_webApiUser != null)
            {
                options.UserAgent = _webApiUser;
            }

            // Every client uses QuavoNorRestSerializer, so request bodies and typed responses
            // follow its JSON rules rather than the library defaults.
            var client = new RestClient(options, null, (config) => config.UseSerializer(() => new QuavoNorRestSerializer()));

            return client;
        }

        /// <summary>
        /// This is returned instead of contacting the server when no base URL is known. Its status
        /// is 400 and it has no content, so Content reads as null.
        /// </summary>
        private RestResponse CreateBadRequestResponse()
        {

            var ret = new RestResponse();
            ret.StatusCode = System.Net.HttpStatusCode.BadRequest;
           
            return ret;
        }
        #endregion;

        #region WebApiRequest
        /// <summary>
        /// Esegui una richesta con più parametri
        /// </summary>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <returns></returns>
        public RestResponse DoRequest(string baseUrl, string request, List<KeyValuePair<string, object>> listaParametri,
                string accessToken, RestSharp.Method modalita = RestSharp.Method.Post)
        {
            // A null or empty base URL never reaches the network. The caller gets the 400 response
            // rather than an exception.
            if(!String.IsNullOrEmpty(baseUrl))
            {
                var client = GetRestClient(baseUrl, accessToken);
                var restRequest = GetRestRequest(request, modalita);
                SetRequestParameters(restRequest, listaParametri);                
                return client.Execute(restRequest);
            }
            return CreateBadRequestResponse();
        }
        /// <summary>
        /// Esegui una richesta con più parametri
        /// </summary>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <returns></returns>
        public RestResponse DoRequest(string request, List<KeyValuePair<string, object>> listaParametri,
                string accessToken, RestSharp.Method modalita = RestSharp.Method.Post)
        {
            // This overload uses the URL stored by Init. Before Init, or with an empty URL, it
            // always returns the 400 response.
            if (!String.IsNullOrEmpty(_webApiUrl))
            {
                var client = GetRestClient(_webApiUrl, accessToken);
                var restRequest = GetRestRequest(request, modalita);
                SetRequestParameters(restRequest, listaParametri);
                return client.Execute(restRequest);
            }
            return CreateBadRequestResponse();
        }
/// <summary>
/// Esegui una richesta con più parametri
/// </summary>
/// <typeparam name="T"></typeparam>
/// <param name="request"></param>
/// <param name="listaParametri"></param>
/// <returns></returns>
        private RestResponse<T> DoRequest<T>(string request, List<KeyValuePair<string, object>> listaParametri,
                string accessToken, RestSharp.Method modalita = RestSharp.Method.Post) where T : new()
        {
            // Unlike the public overloads, this path does not check the stored URL before building
            // the client.
            var client = GetRestClient(_webApiUrl, accessToken);
            var restRequest = GetRestRequest(request, modalita);
            SetRequestParameters(restRequest, listaParametri);
            return client.Execute<T>(restRequest);
        }
       /// <summary>
       /// Esegui una richesta con oggetto vuoto (JSON body)
       /// </summary>
       /// <typeparam name="T"></typeparam>
       /// <param name="request"></param>
       /// <param name="objectParameter"></param>
       /// <param name="accessToken"></param>
       /// <param name="modalita"></param>
       /// <returns></returns>
        public RestResponse DoRequestBodyJSON(string baseUrl, string request, object parameter, string accessToken, RestSharp.Method modalita = RestSharp.Method.Post)
        {
            if (!String.IsNullOrEmpty(baseUrl))
            {
                var client = GetRestClient(baseUrl, accessToken);
                var restRequest = GetRestRequest(request, modalita);

                restRequest.AddJsonBody(parameter);
                return client.Execute(restRequest);
            }
            return CreateBadRequestResponse();
        }
        /// <summary>
        /// Esegui una richesta con oggetto vuoto (JSON body)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="objectParameter"></param>
        /// <param name="accessToken"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public async Task<RestResponse> DoRequestBodyJSONAsync(string baseUrl, string request, object parameter, string accessToken, RestSharp.Method modalita = RestSharp.Method.Post)
        {
            if (!String.IsNullOrEmpty(baseUrl))
            {
                var client = GetRestClient(baseUrl, accessToken);
                var restRequest = GetRestRequest(request, modalita);

                restRequest.AddJsonBody(parameter);
                return await client.ExecuteAsync(restRequest);
            }
            return CreateBadRequestResponse();
        }

        /// <summary>
        /// Esegui una richesta senza parametri
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <returns></returns>
        private RestResponse DoRequest(string request,
            string accessToken, RestSharp.Method modalita = RestSharp.Method.Post)
        {
            var client = GetRestClient(_webApiUrl, accessToken);
            var restRequest = GetRestRequest(request, modalita);
        
            return client.Execute(restRequest);
        }

        private Task<RestResponse> DoRequestAsync(string request, List<KeyValuePair<string, object>> listaParametri,
            string accessToken, RestSharp.Method modalita = RestSharp.Method.Post)
        {
            var client = GetRestClient(_webApiUrl, accessToken);
            var restRequest = GetRestRequest(request, modalita);
            SetRequestParameters(restRequest, listaParametri);

            // The library task is wrapped so callers await a RestResponse. The continuation passes
            // t.Result through as the result.
            var taskCompleto = new TaskCompletionSource<RestResponse>();
            client.ExecuteAsync(restRequest).ContinueWith(t =>
            {
                taskCompleto.SetResult(t.Result);
            });
            return taskCompleto.Task;
        }
        /// <summary>
        /// Esegui una richiesta, con parametri di tipo JSON
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="objectParameter"></param>
        /// <returns></returns>

        private RestResponse DoRequest(string request, object objectParameter,
                    string accessToken, RestSharp.Method modalita = RestSharp.Method.Post)
        {
            var client = GetRestClient(_webApiUrl, accessToken);

            var restRequest = GetRestRequest(request, modalita);
            
            // This stays null if Execute throws, so callers receive null instead of an exception.
            RestResponse restResponse = null;
            // A null object sends the request with no body at all.
            if (objectParameter != null)
            {
                restRequest.AddJsonBody(objectParameter);
            }

            try
            {
                restResponse = client.Execute(restRequest);
            }
            catch(Exception)
            {
            }
            return restResponse; 
        }

        /// <summary>
        /// Esegui una richiesta, con parametri di tipo JSON
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="objectParameter"></param>
        /// <returns></returns>

        private RestResponse<T> DoRequestJsonBody<T>(string request, object objectParameter,
                    string accessToken, RestSharp.Method modalita = RestSharp.Method.Post) where T : new()
        {
            var client = GetRestClient(_webApiUrl, accessToken);

            var restRequest = GetRestRequest(request, modalita);

            // This stays null if Execute throws, so callers receive null instead of an exception.
            RestResponse<T> restResponse = null;
            if (objectParameter != null)
            {
                restRequest.AddJsonBody(objectParameter);
            }

            try
            {
                restResponse = client.Execute<T>(restRequest);
            }
            catch
            {
            }
            return restResponse;
        }

        /// <summary>
        /// Esegui una richesta con parametri stringa
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <returns></returns>
        private Task<RestResponse<T>> DoRequestAsync<T>(string request, List<KeyValuePair<string, object>> listaParametri,
            string accessToken, RestSharp.Method modalita = RestSharp.Method.Post) where T : new()
        {
            var client = GetRestClient(_webApiUrl, accessToken);
            var restRequest = GetRestRequest(request, modalita);
            SetRequestParameters(restRequest, listaParametri);

            var taskCompleto = new TaskCompletionSource<RestResponse<T>>();
            client.ExecuteAsync<T>(restRequest).ContinueWith(t =>
            {
                taskCompleto.SetResult(t.Result);
            });
            return taskCompleto.Task;
        }
        /// <summary>
        /// Imposta i parametri della richiesta
        /// </summary>
        /// <param name="restRequest"></param>
        /// <param name="listaParametri"></param>
        private void SetRequestParameters(RestRequest restRequest, List<KeyValuePair<string, object>> listaParametri)
        {
            if (listaParametri != null)
            {
                foreach (var par in listaParametri)
                {
                    // Each value must be non-null because its runtime type is read here. A byte[]
                    // becomes a file part and switches the whole request to multipart; any other
                    // value becomes a plain parameter.
                    if(par.Value.GetType() == typeof(byte[]))
                    {
                        if(!restRequest.AlwaysMultipartFormData)
                        {
                            restRequest.AlwaysMultipartFormData = true;
                        }
                        // Multipart parameter names are sent quoted.
                        restRequest.MultipartFormQuoteParameters = true;
                        // The key serves as both the form field name and the file name.
                        restRequest.AddFile(par.Key, (par.Value as byte[]), par.Key);
                    }
                    else
                    {
                        // Invariant culture keeps values culture-neutral. For example, 1.5 is sent
                        // as "1.5" even on a device that writes decimals with a comma.
                        var valoreConvertito = Convert.ToString(par.Value, CultureInfo.InvariantCulture);
                        // GetOrPost places the value in the query string for GET and in the form
                        // body for POST. The final true asks the library to encode the value.
                        restRequest.AddParameter(Parameter.CreateParameter(par.Key, valoreConvertito, ParameterType.GetOrPost, true));
                    }
                }
            }
        }

        /// <summary>
        /// Esegui una richiesta di tipo generico
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public T ExecuteRequest<T>(string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita) where T : new()
        {
            // Any status other than 200 becomes an exception whose message is the status name, for
            // example "NotFound". A 201 or 204 also throws.
            var risposta = DoRequest<T>(request, listaParametri, token, modalita);
            if (risposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception(risposta.StatusCode.ToString());
            }
            return risposta.Data;
        }

        /// <summary>
        /// Esegui una richiesta di tipo generico
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public async Task<T> ExecuteRequestAsync<T>(string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita) where T : new()
        {
            // The same rule applies: any status other than 200 throws, with the status name as the
            // message.
            var risposta = await DoRequestAsync<T>(request, listaParametri, token, modalita);
            if (risposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception(risposta.StatusCode.ToString());
            }
            return risposta.Data;
        }

        /// <summary>
        /// Esegui una richiesta di tipo generico
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject ExecuteRequest(string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita) 
        {
            // The status is not checked here. Content is parsed as a JSON object whatever the
            // status, so an empty body or a non-object body makes Parse throw.
            var risposta = DoRequest( request, listaParametri, token, modalita);

            return Newtonsoft.Json.Linq.JObject.Parse(risposta.Content);

        }
        /// <summary>
        /// Esegui una richiesta di tipo generico
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public Newtonsoft.Json.Linq.JObject ExecuteRequestUrl(string url, string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita)
        {
            // With an empty url the 400 response carries null content, and Parse fails on it.
            var risposta = DoRequest(url, request, listaParametri, token, modalita);

            return Newtonsoft.Json.Linq.JObject.Parse(risposta.Content);

        }
        /// <summary>
        /// Esegui una richiesta di tipo generico senza elaborare il risultato
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public string ExecuteRequestUrlString(string url, string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita)
        {
            // The raw content is returned without a status check. It is null when the url was
            // empty.
            var risposta = DoRequest(url, request, listaParametri, token, modalita);
            return risposta.Content;
        }
        /// <summary>
        /// Esegui una richiesta di tipo generico senza elaborare il risultato
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public string ExecuteRequestString(string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita)
        {
            var risposta = DoRequest(request, listaParametri, token, modalita);
            return risposta.Content;
        }

        /// <summary>
        /// Esegui una richiesta di tipo generico senza elaborare il risultato e mostra tutta la Response
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public RestResponse ExecuteRequestUrlWithResponse(string url, string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita)
        {
            // The full response is handed back, so the caller is responsible for checking the
            // status.
            return DoRequest(url, request, listaParametri, token, modalita);
        }
        /// <summary>
        /// Esegui una richiesta di tipo generico senza elaborare il risultato e mostra tutta la Response
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public RestResponse ExecuteRequestWithResponse(string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita)
        {
            return DoRequest(request, listaParametri, token, modalita);
        }
        /// <summary>
        /// Esegui una richiesta di tipo generico
        /// </summary>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public async Task<Newtonsoft.Json.Linq.JObject> ExecuteRequestAsync(string request, string token,
            List<KeyValuePair<string, object>> listaParametri,
            RestSharp.Method modalita)
        {
            // A non-200 status throws before any parsing is attempted.
            var risposta = await DoRequestAsync(request, listaParametri, token, modalita);
            if (risposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception(risposta.StatusCode.ToString());
            }
            return Newtonsoft.Json.Linq.JObject.Parse(risposta.Content);
        }
        /// <summary>
        /// Esegui una richiesta di tipo generico
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public RestResponse ExecuteRequest(string request, string token,
            object objectParameter,
            RestSharp.Method modalita)
        {
            // The response is null when the call threw inside DoRequest; reading StatusCode then
            // throws NullReferenceException, so this method never returns null.
            var risposta = DoRequest(request, objectParameter, token, modalita);
            var t = risposta.StatusCode;
            return risposta;

        }
        /// <summary>
        /// Esegui una richiesta di tipo generico
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="request"></param>
        /// <param name="listaParametri"></param>
        /// <param name="modalita"></param>
        /// <returns></returns>
        public T ExecuteRequest<T>(string request, string token,
            object objectParameter,
            RestSharp.Method modalita) where T : new()
        {
            // The response can be null when the call threw inside DoRequestJsonBody.
            var risposta = DoRequestJsonBody<T>(request, objectParameter, token, modalita);
            if (risposta.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception(risposta.StatusCode.ToString());
            }
            return risposta.Data;

        }

        #endregion

        #region Costanti
        /// <summary>
        /// The authenticator uses this scheme, producing the header "Authorization: Bearer
        /// &lt;token&gt;".
        /// </summary>
        private const string TOKEN_TYPE = "Bearer";
        #endregion
    }
}
