/*
 * Maps the E_EVENTO table for sqlite-net and Newtonsoft JSON. A row is one event keyed by
 * COD_EVENTO, with a type, date, title, notes, a QR code blob, last coordinates and creation and
 * sync timestamps. ELIMINATO, M_NUMBER, PARTECIPANTS_DATE_UPDATE and IS_SYNCED carry JsonIgnore,
 * so they are left out of serialized JSON. CheckItemNotSynced asks DBEventoRepo and
 * DBEventoPartecipantiRepo, imported statically from DBRepository, whether the event or its
 * participants still need syncing.
 */
using System;
using Newtonsoft.Json;
using SQLite;
using static EldaTia.App.Core.Repositories.DBRepository;

namespace EldaTia.App.Core.Models
{
    [Table("E_EVENTO")]
    public class Evento : VQModelBase
    {
        public Evento()
        {
        }

        [Column("COD_AZI")]
        [NotNull, MaxLength(5)]
        public string COD_AZI { get; set; }
        
        /// <summary>
        /// COD_EVENTO is the local primary key. COD_EVENTO_SERVER is stored separately and is
        /// passed with it when the sync state is checked.
        /// </summary>
        [Column("COD_EVENTO")]
        [PrimaryKey, NotNull]
        public Guid? COD_EVENTO { get; set; }
        
        [Column("COD_EVENTO_SERVER")]
        public Guid? COD_EVENTO_SERVER { get; set; }
        
        [Column("COD_TIPO")]
        public Guid COD_TIPO { get; set; }
        
        [Column("DATA")]
        [NotNull]
        public DateTime DATA { get; set; }

        [Column("COD_HOTEL")]
        [MaxLength(30)]
        public string COD_HOTEL { get; set; }

        [Column("COD_AZ")]
        [MaxLength(5)]
        public string COD_AZ { get; set; }

        [Column("CREATO_IL")]
        public DateTime CREATO_IL { get; set; }

        [Column("SINCRONIZZATO_IL")]
        public DateTime? SINCRONIZZATO_IL { get; set; }

        [Column("TITOLO")]
        [MaxLength(100)]
        public string TITOLO { get; set; }

        [Column("NOTE")]
        [MaxLength(250)]
        public string NOTE { get; set; }
        
        [Column("AUTO_QRCODE")]
        public byte[] AUTO_QRCODE { get; set; }

        [Column("ULTIMA_LATITUDINE")]
        public decimal? ULTIMA_LATITUDINE { get; set; }

        [Column("ULTIMA_LONGITUDINE")]
        public decimal? ULTIMA_LONGITUDINE { get; set; }

        [Column("ELIMINATO")]
        [JsonIgnore]
        public bool? ELIMINATO { get; set; }

        [Column("M_NUMBER")]
        [JsonIgnore]
        public int? M_NUMBER { get; set; }

        [Column("PARTECIPANTS_DATE_UPDATE")]
        [JsonIgnore]
        public DateTime? PARTECIPANTS_DATE_UPDATE { get; set; }

        [Column("IS_SYNCED")]
        [JsonIgnore]
        public bool IS_SYNCED { get; set; }

        /// <summary>
        /// Returns true when the event itself or any of its participants still needs syncing.
        /// </summary>
        public bool CheckItemNotSynced()
        {
            var isNotSynced = false;

            // The || short-circuits, so the participant count query runs only when the event check
            // returns false; any count above zero marks the event as not synced.
            if (DBEventoRepo.IsNotItemSynced(COD_AZI, COD_EVENTO, COD_EVENTO_SERVER) ||
                DBEventoPartecipantiRepo.CheckPartecipantsToSync(COD_AZI, COD_EVENTO) > 0)
            {
                isNotSynced = true;
            }

            return isNotSynced;
        }
    }
}
