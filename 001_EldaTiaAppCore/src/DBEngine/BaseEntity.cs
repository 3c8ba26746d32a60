using System;
using EldaTia.App.Core.Json;
using Newtonsoft.Json;
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    /// <summary>
    /// Common columns for synced records; ID is a string key supplied from outside, not generated
    /// locally.
    /// </summary>
    public class BaseEntity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseEntity()
        {
        }

        /// <summary>
        /// Global Identifier (supplied)
        /// </summary>
        [Column("Id"), PrimaryKey, NotNull]
        public string ID { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        [Column("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Date Created
        /// </summary>
        [Column("DateCreated"), NotNull]
        [JsonConverter(typeof(DateTimeConvertor))]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Who created this record
        /// </summary>
        [Column("CreatedBy"), NotNull]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Where this record was created
        /// </summary>
        [Column("CreatedFrom"), NotNull]
        public string CreatedFrom { get; set; }

        /// <summary>
        /// Date Updated
        /// </summary>
        [Column("DateUpdated")]
        [JsonConverter(typeof(DateTimeConvertor))]
        public DateTime? DateUpdated { get; set; }

        /// <summary>
        /// Who updated this record
        /// </summary>
        [Column("UpdatedBy")]
        public string UpdateBy { get; set; }

        /// <summary>
        /// Where this record was updated
        /// </summary>
        [Column("UpdatedFrom")]
        public string UpdatedFrom { get; set; }

        /// <summary>
        /// Row Version
        /// </summary>        
        [Column("RowVersion")]
        [JsonConverter(typeof(ByteArrayConvertor))]
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// Is Tombstone
        /// </summary>
        [Column("IsTombstone"), NotNull]
        public bool IsTombstone { get; set; }
    }
}
