/*
 * SQLite-net entity for table E_TIPO_EVENTO, one row per event type keyed by a Guid ID, with
 * description, timer duration, a one-character type code, visibility and active flags and a
 * company code.
 */
using System;
using SQLite;

namespace EldaTia.App.Core.Models
{
	[Table("E_TIPO_EVENTO")]
	public class TipoEvento : VQModelBase
	{
		public TipoEvento()
		{ }


        [Column("ID")]
        [PrimaryKey]
        [NotNull]
        public Guid ID { get; set; }

        [Column("DESCRIZIONE")]
        [MaxLength(100)]
        public string DESCRIZIONE { get; set; }

        [Column("DURATA_TIMER")]
        public int DURATA_TIMER { get; set; }

        [Column("TIPOLOGIA")]
        [MaxLength(1)]
        public string TIPOLOGIA { get; set; }

        /// <summary>
        /// New instances start visible; rows loaded from the database overwrite this with the
        /// stored value.
        /// </summary>
        [Column("VISIBILE")]
        public bool VISIBILE { get; set; } = true;

        [Column("ATTIVO")]
        public string ATTIVO { get; set; }

        [Column("COD_AZI")]
        [MaxLength(5)]
        public string? COD_AZI { get; set; }
    }
}
