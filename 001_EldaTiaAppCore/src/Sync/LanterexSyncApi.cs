/*
 * Sends sync traffic to a REST server: PullSync asks the "sync/pull" endpoint for one server
 * table's rows changed since a given time, and PushSync posts locally changed entities to
 * "sync/push". Each call builds a fresh RestClient from the stored base URL, uses
 * QuavoNorRestSerializer, and attaches the device-id header and a bearer token given at
 * construction. The raw RestResponse is handed to the response model's Init. PullSync lets
 * exceptions reach the caller, while PushSync catches them and stores them in the returned model.
 */
using RestSharp;
using System.Net;
using EldaTia.App.Core.Models;
using static EldaTia.App.Core.Models.PushRequestModel;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Core.Sync
{

    public class LanterexSyncApi : ISyncApi 
    {
        private string apiBaseUrl = "";
        private string accessToken = "";
        private string deviceId = "";

        /// <summary>
        /// Values are stored without checks, so a null or empty token still yields an Authorization
        /// header of just "Bearer ".
        /// </summary>
        public LanterexSyncApi(string accessToken, string deviceId, string baseUrl = "https://api-dev.example/api/v1/")
        {
            this.apiBaseUrl = baseUrl;
            this.accessToken = accessToken;
            this.deviceId = deviceId;
        }

        //single
        public PullResponseModel PullSync(IBaseSyncEntity table, string tableName, string serverTableName, DateTime? since = null)
        {
            var ret = new PullResponseModel(table, tableName);
            try
            {
                var options = new RestClientOptions(apiBaseUrl);

                var client = new RestClient(options, null, (config) => config.UseSerializer(() => new QuavoNorRestSerializer()));
                var req = new RestRequest("sync/pull", RestSharp.Method.Post);
                req.RequestFormat = DataFormat.Json;
                req.AddHeader("X-AppLanterexDeviceid", deviceId);
                req.AddParameter("Authorization", "Bearer " + accessToken, ParameterType.HttpHeader, true);

                var model = new PullRequestModel();

       
                // Each pull request carries exactly one entity item, keyed by the server table
                // name; a null since is sent as is.
                var e = new PullRequestModel.Entity();
                e.Key = serverTableName;
                e.LastPullRequest = since;
            
                model.Entities.Add(e);

                // Only the Entities list is serialized as the body, not the wrapping model, so the
                // server receives an array of entity items.
                req.AddJsonBody(model.Entities);

                ret.Init(client.Execute(req));
                return ret;
            }
            catch (Exception ex)
            {
                // Sync.SyncEntity does not catch around PullSync, so an exception here ends the
                // whole sync call.
                throw ex;
            }
        }

        //single
        public PushResponseModel PushSync(PushRequestModel syncModel)
        {
            // The model is created outside the try so the catch block can record the failure on
            // it.
            var ret = new PushResponseModel();
            
            try 
            {
                var options = new RestClientOptions(apiBaseUrl);

                var client = new RestClient(options, null, (config) => config.UseSerializer(() => new QuavoNorRestSerializer()));
                var req = new RestRequest("sync/push", RestSharp.Method.Post);
                req.AddHeader("X-AppLanterexDeviceid", deviceId);
                req.AddParameter("Authorization", "Bearer " + accessToken, ParameterType.HttpHeader, true);

                req.RequestFormat = DataFormat.Json;
                req.AddJsonBody(syncModel.Entities);

                ret.Init(client.Execute(req));
            }
            catch (Exception ex)
            {
                // The failure is recorded rather than thrown, so callers must check
                // ApiServiceResponse.Success.
                ret.ApiServiceResponse.Success = false;
                ret.ApiServiceResponse.Ex = ex;
            }
            return ret;
        }

    }

}
