/*
 * Posts a model as JSON to an analytics HTTP endpoint through RestSharp. The constructor splits
 * the endpoint URL into an authority, used as the client base, and a path, used as the request
 * resource. Each Track call sends the application ID in a custom header and reports whether the
 * response was 200 OK.
 */
using AnalyticsTrack.SDK.Model;
using RestSharp;

namespace AnalyticsTrack.SDK.Class;

public class AnalyticsApiTracker
{
    private RestClient _restClient;

    public string ApplicationID { get; }
    public string UrlAnalyticsApi { get; }
    public string UrlAnalyticsBaseUri { get; }
    public string UrlAnalyticsActionUri { get; }
    private readonly string HEADER_ANALYTICS_KEY = "X-JUST-ANALYTICS";

    public AnalyticsApiTracker(string applicationID, string urlAnalyticsApi)
    {
        ArgumentException.ThrowIfNullOrEmpty(applicationID);
        ArgumentException.ThrowIfNullOrEmpty(urlAnalyticsApi);

        ApplicationID = applicationID;
        UrlAnalyticsApi = urlAnalyticsApi;

        // A relative or malformed URL throws a UriFormatException here.
        Uri urlApi = new Uri(urlAnalyticsApi);

        UrlAnalyticsBaseUri = urlApi.GetLeftPart(UriPartial.Authority);
        UrlAnalyticsActionUri = urlApi.AbsolutePath;

        _restClient = new RestClient(new RestClientOptions(UrlAnalyticsBaseUri));
    }

    public async Task<bool> Track(AnalyticsApiRequestModel requestModel)
    {
        RestRequest request = new RestRequest(UrlAnalyticsActionUri, Method.Post);
        request.RequestFormat = DataFormat.Json;
        request.AddHeader(HEADER_ANALYTICS_KEY, ApplicationID);
        request.AddHeader("Content-Type", "application/json");

        var options = new System.Text.Json.JsonSerializerOptions
        {
            WriteIndented = true,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };

        string json = System.Text.Json.JsonSerializer.Serialize(requestModel, options);

        request.AddStringBody(json, DataFormat.Json);

        RestResponse restResponse = await _restClient.ExecuteAsync(request);

        // Any other status, including 201 or 204, yields false.
        return restResponse.StatusCode == System.Net.HttpStatusCode.OK;
    }
}
