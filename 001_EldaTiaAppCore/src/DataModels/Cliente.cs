using SQLite;
using Newtonsoft.Json;
using System;
using EldaTia.App.Core.Helpers;

namespace EldaTia.App.Core.DataModels {

    /// <summary>
    /// Local SQLite table for clients. ServerKeyName is the key the sync layer uses for this entity
    /// on the server.
    /// </summary>
    [Table("Clienti")]
    public class Cliente : BaseSyncEntity
    {
        public override string ServerKeyName { get => "CLIENTI"; }

        /// <summary>
        /// DD/MM/YYYY o ""
        /// </summary>
        [JsonProperty("DATA_NASCITA")]
        public DateTime? DataNascita { get; set; }


        /// <summary>
        /// YYYY o null
        /// </summary>
        public int? AnnoNascitaPresunto { get; set; }
        /// <summary>
        /// Float coordinates hold about seven significant digits, roughly metre precision at
        /// Italian latitudes.
        /// </summary>
        public float? Lat { get; set; }
        public float? Lng { get; set; }
        public string SportPraticati { get; set; }
        public int? Giudizio { get; set; }
        public string COD_PDC_SAP { get; set; }
        public int? PersoneFamiglia { get; set; }

        /// <summary>
        /// se true si tratta di un cliente con distanza dal punto precedente minima
        /// </summary>
        public bool IsNearlest { get; set; }
        /// <summary>
        /// se true si tratta di un cliente con distanza dal punto precedente massima
        /// </summary>
        public bool IsFarthest { get; set; }

        /// <summary>
        /// clona il cliente
        /// </summary>
        /// <returns></returns>
        public Cliente Clone()
        {
            // Deep copy through a JSON round trip. Only members the serializer writes survive, so
            // members it skips come back with their defaults instead of the source values.
            var str = JsonConvert.SerializeObject(this);

            return JsonConvert.DeserializeObject<Cliente>(str);
        }

        public override int GetHashCode()
        {
            // Built only from the fields listed here, so two clients with equal personal and
            // address data hash alike even when their Id or sync state differs. Lat, Lng, Privacy
            // and the route flags never affect the hash. Null strings concatenate as empty, so a
            // null Nome and an empty Nome give the same hash.
            return (this.Nome +
            this.Cognome +
            this.Sesso +
            this.Telefono +
            this.Cellulare +
            this.Email +            
            (this.DataNascita.HasValue ? this.DataNascita.ToString() : "") +
            (AnnoNascitaPresunto.HasValue ? AnnoNascitaPresunto.ToString() : "") +
            this.TipoCliente +
            this.Indirizzo +
            this.Cap +
            this.Citta +
            this.Provincia
            ).GetHashCode();
        }

        /// <summary>
        /// M o F o U
        /// </summary>
        [JsonProperty]
        [MaxLength(1)]
        public string Sesso { get; set; } = "M";

        /// <summary>
        /// Nome is NotNull in the table. The empty-string default lets a new client be inserted
        /// before a name is set.
        /// </summary>
        [MaxLength(80), NotNull]
        public string Nome { get; set; } = String.Empty;

        [MaxLength(80)]
        public string Cognome { get; set; } = String.Empty;

        [MaxLength(30)]
        public string Telefono { get; set; } = String.Empty;

        [MaxLength(30)]
        public string Cellulare { get; set; } = String.Empty;

        [MaxLength(80)]
        public string Email { get; set; } = String.Empty;

        /// <summary>
        /// P o S
        /// </summary>
        [MaxLength(2)]
        public string TipoCliente { get; set; } = "P";

        [MaxLength(100)]
        public string Indirizzo { get; set; } = String.Empty;

        [MaxLength(30)]
        public string Cap { get; set; } = String.Empty;

        /// <summary>
        /// SERVER USE "Localita"
        /// </summary>
        [JsonProperty("Localita")]
        [MaxLength(100)]
        public string Citta { get; set; } = String.Empty;

        [MaxLength(30)]
        public string Provincia { get; set; } = String.Empty;

        /// <summary>
        /// S o N o null
        /// </summary>
        [MaxLength(1)]
        public string Privacy { get; set; } = "N";

    }
}
