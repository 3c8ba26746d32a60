/*
 * SQLite entity in TipoRelazioneClienti derived from BaseSyncEntity, holding one non-null name.
 */
using EldaTia.App.Core.Models;
using Newtonsoft.Json;
using SQLite;
using System.Diagnostics;

namespace EldaTia.App.Core.DataModels
{
    [Table("TipoRelazioneClienti")]
    [DebuggerStepThrough]
    public class TipoRelazioneCliente : BaseSyncEntity
    {
        public override string ServerKeyName => "C_CLIENTE_RELAZIONE";

        /// <summary>
        /// Deep copy made by a JSON round trip, so only members Json.NET serializes are carried
        /// over.
        /// </summary>
        public TipoRelazioneCliente Clone()
            => JsonConvert.DeserializeObject<TipoRelazioneCliente>(JsonConvert.SerializeObject(this));

        [NotNull]
        [JsonProperty("RELAZIONE")]
        public string NomeRelazione { get; set; } = "";
    }
}
