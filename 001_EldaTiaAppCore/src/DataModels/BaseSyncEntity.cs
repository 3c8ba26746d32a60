/*
 * Adds the fields that sync logic needs on top of BaseEntity: the company and Incaricata server
 * codes, a local sync state, an error text and the server's last update time. ServerKeyName is
 * overridden by subclasses, for example Appuntamento returns APPUNTAMENTI, and is neither stored
 * nor serialized. ServerDateUpdated is stored in SQLite but kept out of JSON by
 * ShouldSerializeServerDateUpdated.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using SQLite;

namespace EldaTia.App.Core.DataModels
{
    [DebuggerStepThrough]
    public class BaseSyncEntity : BaseEntity, IBaseSyncEntity
    {
        public BaseSyncEntity() : base()
        {
        }

        /// <summary>
        /// Ignore keeps it out of the SQLite table and JsonIgnore keeps it out of JSON, so it
        /// exists only in code.
        /// </summary>
        [Ignore, JsonIgnore]
        public virtual string ServerKeyName { get; } = "";

        [JsonIgnore]
        public string RowErrorState { get; set; } = "";

        /// <summary>
        /// Codice Incaricata nel server
        /// </summary>
        [Column("CodInc"), MaxLength(5)]
        public string CodInc { get; set; }

        /// <summary>
        /// Codice Azienda nel server
        /// </summary>
        [Column("CodAzi"), MaxLength(5)]
        public string CodAzi { get; set; }

        /// <summary>
        /// Stato di Sincronizzazione del record
        /// </summary>
        [JsonIgnore]
        public RowStateEnum? RowState { get; set; }


        [Column("ServerDateUpdated")]
        public DateTime? ServerDateUpdated { get; set; }



        public virtual IBaseSyncEntity Clone()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Joins Id and DateUpdated with a dash and appends "-(deleted)" when Deleted has a value,
        /// so a deleted row reads "&lt;Id&gt;-&lt;DateUpdated&gt;-(deleted)".
        /// </summary>
        public virtual string RowDisplay()
        {
            
            string display = $"{Id}-{DateUpdated}";
            if (Deleted.HasValue)
                display += "-(deleted)";
            return display;
        }

        /// <summary>
        /// Newtonsoft.Json calls ShouldSerialize plus the property name before writing it;
        /// returning false keeps ServerDateUpdated out of every JSON output, including JSON-based
        /// clones.
        /// </summary>
        public bool ShouldSerializeServerDateUpdated()
        {
            return false;
        }
    }
}
