/*
 * Base for API response models: Init stores the RestSharp response, and HttpStatusCode reads its
 * status code from it.
 */
using RestSharp;

namespace EldaTia.App.Core.Models
{
    [System.Diagnostics.DebuggerStepThrough]
    public class ResponseBaseModel
    {
        private RestResponse restResponse = null;
        public virtual void Init(RestResponse restResponse)
        {
            this.restResponse = restResponse;
        }
        public RestResponse RestResponse { get { return restResponse; } }
        public System.Net.HttpStatusCode HttpStatusCode 
        {
            get
            {
                // Falls back to InternalServerError when Init was never called or was given null,
                // so a missing response never reads as success.
                System.Net.HttpStatusCode result = System.Net.HttpStatusCode.InternalServerError;
                if (RestResponse != null)
                {
                    result = RestResponse.StatusCode;
                }
                return result;
            }
        }
    }
}
