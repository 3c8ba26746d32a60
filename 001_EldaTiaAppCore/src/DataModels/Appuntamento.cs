/*
 * Defines the appointment record that is stored in the SQLite table Appuntamenti and exchanged as
 * JSON. It adds client, party, title, place, notes, times, type and reminder to the sync fields of
 * BaseSyncEntity, and reports APPUNTAMENTI as its server key.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using SQLite;

namespace EldaTia.App.Core.DataModels
{
    [DebuggerStepThrough]
    [Table("Appuntamenti")]
    public class Appuntamento : BaseSyncEntity
    {
        public static string APPUNTAMENTO_ID_KEY = "APPUNTAMENTO_ID";
        public override string ServerKeyName { get { return "APPUNTAMENTI"; } }

        /// <summary>
        /// The JSON key is ClientiId, not ClienteId, so payloads must use that spelling.
        /// </summary>
        [JsonProperty("ClientiId")]
        public Guid? ClienteId { get; set; }

        [JsonProperty("PartyId")]
        public Guid? PartyId { get; set; }

        [MaxLength(100)]
        [JsonProperty("Titolo")]
        public string? Titolo { get; set; }

        [MaxLength(100)]
        [JsonProperty("Luogo")]
        public string? Luogo { get; set; }

        [MaxLength(1000)]
        [JsonProperty("Note")]
        public string? Note { get; set; }

        [JsonProperty("DataOraInizio")]
        public DateTime? DataOraInizio { get; set; }

        [JsonProperty("DataOraFine")]
        public DateTime? DataOraFine { get; set; }

        [JsonProperty("Tipologia")]
        public Guid? Tipologia { get; set; }

        [JsonProperty("DataReminder")]
        public DateTime? DataReminder { get; set; }


        /// <summary>
        /// Copies by a JSON round trip, so RowState and RowErrorState, which the base marks
        /// JsonIgnore, come back at their defaults, and ServerDateUpdated, which is never
        /// serialized, comes back null.
        /// </summary>
        public Appuntamento Clone()
        {
            var json = JsonConvert.SerializeObject(this);
            var result = JsonConvert.DeserializeObject<Appuntamento>(json);
            return result;
        }
    }
}
