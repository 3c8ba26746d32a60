/*
 * Maps one participant record of an event to the SQLite table E_EVENTO_PARTECIPANTI through
 * sqlite-net attributes, while Json.NET attributes shape its serialized form. Company, event and
 * COD_INC codes are required columns. Creation and sync times are nullable, and the last latitude
 * and longitude are plain doubles.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace EldaTia.App.Core.Models
{
    [Table("E_EVENTO_PARTECIPANTI")]
    public class EventoPartecipanti : VQModelBase
    {
        public EventoPartecipanti() { }
        /// <summary>
        /// SQLite assigns this key on insert. It is left out of JSON, so serialized rows carry no
        /// local key.
        /// </summary>
        [Column("ID"), PrimaryKey, AutoIncrement, NotNull]
        [JsonIgnore]
        public int ID { get; set; }
        /// <summary>
        /// Stored in the local table but omitted from JSON.
        /// </summary>
        [Column("NOME"), JsonIgnore]
        public string NOME { get; set; }
        [Column("COD_AZI"), MaxLength(5), NotNull]
        public string COD_AZI { get; set; }
        /// <summary>
        /// The column is declared NotNull even though the property is nullable, so sqlite-net
        /// rejects an insert that leaves it null.
        /// </summary>
        [Column("COD_EVENTO"), NotNull]
        public Guid? COD_EVENTO { get; set; }
        [Column("COD_INC"), MaxLength(5), NotNull]
        public string COD_INC { get; set; }
        [Column("CREATO_IL")]
        public DateTime? CREATO_IL { get; set; }
        [Column("SINCRONIZZATO_IL")]
        public DateTime? SINCRONIZZATO_IL { get; set; }

        [Column("BARCODE_LETTO"), MaxLength(50)]
        public string BARCODE_LETTO { get; set; }

        [Column("ULTIMA_LATITUDINE")]
        public double ULTIMA_LATITUDINE { get; set; }

        [Column("ULTIMA_LONGITUDINE")]
        public double ULTIMA_LONGITUDINE { get; set; }

        /// <summary>
        /// Ignore keeps this property out of the table, but it still takes part in JSON.
        /// </summary>
        [Ignore]
        public string REGISTRATION_TYPE { get; set; }
    }
}
