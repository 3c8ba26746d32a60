/*
 * SQLite entity in TipologiaAppuntamenti derived from BaseSyncEntity, holding company, description
 * and language strings under matching JSON names.
 */
using EldaTia.App.Core.Models;
using Newtonsoft.Json;
using SQLite;
using System.Diagnostics;

namespace EldaTia.App.Core.DataModels
{
    [Table("TipologiaAppuntamenti")]
    [DebuggerStepThrough]
    public class TipologiaAppuntamenti : BaseSyncEntity
    {
        public override string ServerKeyName => "APP_TIPO";

        [JsonProperty("Azienda")]
        public string Azienda { get; set; }

        [JsonProperty("Descrizione")]
        public string Descrizione { get; set; }

        [JsonProperty("Lingua")]
        public string Lingua { get; set; }

        /// <summary>
        /// Copies through a Json.NET serialize-then-deserialize round trip, so the result is a
        /// separate instance.
        /// </summary>
        public TipologiaAppuntamenti Clone()
            => JsonConvert.DeserializeObject<TipologiaAppuntamenti>(JsonConvert.SerializeObject(this));
    }
}
