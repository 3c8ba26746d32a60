/*
 * Party is a SQLite-mapped sync entity for a party, with a linked client, week, start and end
 * times, place, coordinates and notes. PartyPartecipante links a client to a party with an order
 * total. PartyItem and PartyPartecipanteItem are display rows filled from those entities by
 * Mapper.MapProp, with extra counters and contact fields. PartyRapido bundles a client, a device
 * location and the current time. The Clone methods copy entities by a JSON round trip.
 */
using EldaTia.App.Core.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SQLite;
using System;

namespace EldaTia.App.Core.DataModels
{
    
    [Table("Parties")]
    public class Party : BaseSyncEntity
    {
        public const string CurrentSettimanaAlias = "CURRENT";
        public override string ServerKeyName { get => "PARTY"; }

        /// <summary>
        /// Nek DB guid
        /// </summary>
        [JsonProperty("ClientiId")]
        public Guid? ClienteId { get; set; }
        public string Settimana { get; set; }
        /// <summary>
        /// YYYY-MM-DDTHH:mm:ssZ o null
        /// </summary>
        [JsonProperty("DataOraInizio")]
        public DateTime? DataOraInizio { get; set; }
        /// <summary>
        /// YYYY-MM-DDTHH:mm:ssZ o null
        /// </summary>
        [JsonProperty("DataOraFine")]
        public DateTime? DataOraFine { get; set; }
        /// <summary>
        /// Place text, capped at 100 characters in the SQLite column. The JSON key matches the
        /// property name.
        /// </summary>
        [MaxLength(100)]
        [JsonProperty("Luogo")]
        public string Luogo { get; set; }
        public float? Lat { get; set; }
        public float? Lng { get; set; }
        /// <summary>
        /// Marked Obsolete, so any use raises a compiler warning. The value is still stored and
        /// serialized.
        /// </summary>
        [Obsolete("TOTRASH contare le presenze in pase ai partecipanti")]
        public int? Presenze { get; set; }
        [MaxLength(1000)]
        [JsonProperty("Note")]
        public string Note { get; set; }

        /// <summary>
        /// Serializes to JSON and reads it back, so the copy is a separate object. ClienteId
        /// travels under the key "ClientiId" in both directions, so it survives the round trip.
        /// </summary>
        public Party Clone()
        {

            var str = JsonConvert.SerializeObject(this);

            return JsonConvert.DeserializeObject<Party>(str);
        }

    }

    /// <summary>
    /// Party plus display values: participant count, order total, an error flag for participants,
    /// and PadronaDiCasa, which starts as an empty string rather than null.
    /// </summary>
    public class PartyItem : Party
    {
        /// <summary>
        /// numero partecipanti
        /// </summary>
        public int Partecipanti { get; set; }

        public float TotaleOrdine { get; set; }

        public bool PartecipantiError { get; set; }

        public string PadronaDiCasa { get; set; } = "";
        /// <summary>
        /// Reads nothing from this. It passes source and dest to Mapper.MapProp, which fills dest
        /// from the Party.
        /// </summary>
        public void ItemClone(ref PartyItem dest, Party source)
        {
            Mapper.MapProp(source, dest);
        }
    }

    /// <summary>
    /// Row in the table PartyPartecipanti that joins a PartyId to a ClienteId and stores that
    /// participant's order total as a float.
    /// </summary>
    [Table("PartyPartecipanti")]
    public class PartyPartecipante : BaseSyncEntity
    {
        public override string ServerKeyName { get => "PARTY_PARTECIPANTI"; }

        /// <summary>
        /// DB guid id del Party
        /// </summary>
        public Guid PartyId { get; set; }

        /// <summary>
        /// primary key del cliente che partecipa al party
        /// </summary>
        public Guid ClienteId { get; set; }


        /// <summary>
        /// totale ordine del singolo partecipante
        /// </summary>
        public float TotalOrder { get; set; }

        /// <summary>
        /// Copies through a JSON round trip, giving a separate object with the same serialized
        /// values.
        /// </summary>
        public PartyPartecipante Clone()
        {

            var str = JsonConvert.SerializeObject(this);

            return JsonConvert.DeserializeObject<PartyPartecipante>(str);
        }

    }

    /// <summary>
    /// Display row for one participant, combining client contact fields with the order total and
    /// appointment count. Cliente starts as a new empty Cliente, so it is not null on a fresh item.
    /// </summary>
    public class PartyPartecipanteItem
    {

        /// <summary>
        /// Computed on every read from NomePartecipante and CognomePartecipante by
        /// StringHelper.GetClienteInitials.
        /// </summary>
        public string ClienteInitials
        {
            get
            {
                return StringHelper.GetClienteInitials(NomePartecipante, CognomePartecipante);
            }
        }

        public int NumAppuntamenti { get; set; }

        public string NomePartecipante { get; set; }

        public string CognomePartecipante { get; set; }

        public string Citta { get; set; }

        public string Provincia { get; set; }

        public string Telefono { get; set; }

        public string Cellulare { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// totale ordine del singolo partecipante
        /// </summary>
        public float TotalOrder { get; set; }

        /// <summary>
        /// primary key del cliente che partecipa al party
        /// </summary>
        public Guid ClienteId { get; set; }

        public Guid Id { get; set; }


        public RowStateEnum? RowState { get; set; }


        public Cliente Cliente { get; set; } = new Cliente();

        /// <summary>
        /// Reads nothing from this. Mapper.MapProp fills dest from the PartyPartecipante.
        /// </summary>
        public void ItemClone(ref PartyPartecipanteItem dest, PartyPartecipante source)
        {
            Mapper.MapProp(source, dest);
        }


    }

    /// <summary>
    /// Inputs for quickly starting a party: the client, a MAUI device location and a date.
    /// </summary>
    public class PartyRapido
    {

        public Cliente Pdc { get; set; }

        public Microsoft.Maui.Devices.Sensors.Location Location { get; set; }

        /// <summary>
        /// Returns DateTime.Now at each read rather than at creation, so two reads give different
        /// times.
        /// </summary>
        public DateTime Date { get { return DateTime.Now; } }



    }
}
