/*
 * Parses the body of a pull call into sync entities. It is built with the target table and that
 * table's name, and passes both to a PullResponseConverter. Json.NET uses the converter while
 * reading the body as a list of PullResponseModel, and only the first element's Entities are kept.
 */
using System.Collections.Generic;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using Newtonsoft.Json;
using RestSharp;

namespace EldaTia.App.Core.Models
{
    [System.Diagnostics.DebuggerStepThrough]
    public class PullResponseModel : ResponseBaseModel
    {
        public PullResponseModel(IBaseSyncEntity table, string tableName)
        {
            this.table = table;
            this.tableName = tableName;
        }
        
        public string Key { get; set; }
        public List<IBaseSyncEntity> Entities { get; set; }
        private IBaseSyncEntity table;
        private string tableName = "";


        /// <summary>
        /// Only a 200 OK response is parsed; any other status leaves Entities as it was. An empty
        /// list gives null Entities rather than an empty one.
        /// </summary>
        public override void Init(RestResponse restResponse)
        {
            base.Init(restResponse);

            if (this.HttpStatusCode == System.Net.HttpStatusCode.OK)
            {
                var converter = new PullResponseConverter(this.table, this.tableName);
                var response = JsonConvert.DeserializeObject<List<PullResponseModel>>(RestResponse.Content, converter)
;
                this.Entities = response.Count > 0 ? response[0].Entities : null;
            }            
        }

        /// <summary>
        /// Always a status line, plus a count line only when Entities is set.
        /// </summary>
        public override string ToString()
        {
            var sb = $"HttpStatusCode: {this.HttpStatusCode}\n";
            if (this.Entities != null)
            {
                sb += $"Entities({Key}) count: {this.Entities.Count}\n";
            }

            return sb;
        }
    }
}
