/*
 * Maps a per-event counter row to E_EVENTO_PARTECIPANTI_CONTATORI. The row is keyed by a Guid
 * without AutoIncrement, so callers set ID before inserting.
 */
using SQLite;
using System;

namespace EldaTia.App.Core.Models
{
    [Table("E_EVENTO_PARTECIPANTI_CONTATORI")]
    public class EventoPartecipantiContatori : VQModelBase
    {
        public EventoPartecipantiContatori() { }
        [Column("ID"), PrimaryKey, NotNull]
        public Guid ID { get; set; }
        [Column("COD_AZI"), MaxLength(5), NotNull]
        public string COD_AZI { get; set; }
        [Column("COD_EVENTO"), NotNull]
        public Guid? COD_EVENTO { get; set; }
        /// <summary>
        /// Nullable and not required, unlike COD_EVENTO, so a row can be stored before it has this
        /// value.
        /// </summary>
        [Column("COD_EVENTO_SERVER")]
        public Guid? COD_EVENTO_SERVER { get; set; }
        [Column("M_NUMBER")]
        public int? M_NUMBER { get; set; }
    }
}
