using Newtonsoft.Json.Linq;
using RestSharp;

namespace EldaTia.App.Core.Interfaces
{
    /// <summary>
    /// Low-level RestSharp calls to the server API; Init must run first to set the base address.
    /// </summary>
    public interface IWebApiRequest
    {
        /// <summary>
        /// webApiUser is optional and defaults to null.
        /// </summary>
        void Init(string webApiUrl, string webApiUser = null);
        // Modalità JObject -> compatibilità con le chiamate precedenti che recuperavano JObject
        RestResponse ExecuteRequest(string request, string token, System.Object objectParameter, Method modalita);

        /// <summary>
        /// Returns the raw response so callers can read the status code.
        /// </summary>
        RestResponse ExecuteRequestWithResponse(string request, string token, List<KeyValuePair<string, object>> listaParametri, Method modalita);
        JObject ExecuteRequest(string request, string token, List<KeyValuePair<string, object>> listaParametri, Method modalita);

        /// <summary>
        /// Deserializes the body into T; T needs a parameterless constructor.
        /// </summary>
        T ExecuteRequest<T>(string request, string token, List<KeyValuePair<string, object>> listaParametri, Method modalita) where T : new();

        /// <summary>
        /// Esecuzione di una chiamata al WebApi del server mediante utilizzo della classe RestSharp
        /// </summary>
        /// <param name="request">La chiamata da eseguire al server? E' necessario passare anche il segmento omonimo della richiesta</param>
        /// <param name="listaParametri">I parametri da passare al server</param>
        /// <param name="accessToken">Token di accesso al server</param>
        /// <param name="modalita">Metodo Http da utilizzare</param>
        RestResponse DoRequest(string request, List<KeyValuePair<string,object>> listaParametri, string accessToken, Method modalita = Method.Post);
    }
}
