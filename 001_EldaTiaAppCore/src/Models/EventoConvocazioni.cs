/*
 * Maps the E_EVENTO_CONVOCAZIONI table for sqlite-net. It holds COD_INC, the times a notification
 * was sent and received, notification type and state codes, and creation and sync times.
 */
using System;
using SQLite;

namespace EldaTia.App.Core.Models
{
    [Table("E_EVENTO_CONVOCAZIONI")]
    public class EventoConvocazioni : VQModelBase
    {
        public EventoConvocazioni()
        {
        }

        [Column("COD_AZI")]
        [NotNull, MaxLength(5)]
        public string COD_AZI { get; set; }
        
        /// <summary>
        /// COD_EVENTO alone is the primary key, so the table holds at most one row per event.
        /// </summary>
        [Column("COD_EVENTO")]
        [PrimaryKey, NotNull]
        public Guid? COD_EVENTO { get; set; }
        
        [Column("COD_INC")]
        [MaxLength(5)]
        public string COD_INC { get; set; }

        [Column("NOTIFICA_INVIATA")]
        public DateTime NOTIFICA_INVIATA { get; set; }

        [Column("NOTIFICA_RICEVUTA")]
        public DateTime NOTIFICA_RICEVUTA { get; set; }

        [Column("TIPO_NOTIFICA")]
        public int TIPO_NOTIFICA { get; set; }

        [Column("STATO")]
        public int STATO { get; set; }

        [Column("CREATO_IL")]
        public DateTime CREATO_IL { get; set; }

        [Column("SINCRONIZZATO_IL")]
        public DateTime SINCRONIZZATO_IL { get; set; }
    }
}
