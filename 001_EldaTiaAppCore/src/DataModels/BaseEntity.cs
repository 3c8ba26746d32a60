/*
 * Supplies the identity and audit columns shared by every stored entity: a Guid primary key, who
 * created and updated the row and from which device, when, and a Deleted timestamp. Deleted is a
 * soft-delete mark; BaseSyncEntity.RowDisplay appends "(deleted)" when it is set.
 */
using System;
using System.Diagnostics;
using SQLite;

namespace EldaTia.App.Core.DataModels
{
    [DebuggerStepThrough]
    public class BaseEntity : IBaseEntity
    {
        public BaseEntity()
        {
        }

        [Column("Id"), PrimaryKey, NotNull]
        public Guid Id { get; set; }

        [Column("CreatedBy"), MaxLength(100)]
        public string CreatedBy { get; set; } = "";

        /// <summary>
        /// Id del Device dal quale il dato e' stato creato
        /// </summary>
        [Column("CreatedByDeviceId"), MaxLength(100)]
        public  string CreatedByDeviceId { get;set; } = "";


        [Column("Deleted")]
        public DateTime? Deleted { get; set; }



        [Column("DateCreated")]
        public DateTime? DateCreated { get; set; }

        [Column("DateUpdated")]
        public DateTime? DateUpdated { get; set; }


        /// <summary>
        /// The property is named UpdateBy but maps to the column UpdatedBy, so SQL against the
        /// table must use the column name.
        /// </summary>
        [Column("UpdatedBy"), MaxLength(100)]
        public string? UpdateBy { get; set; }

        [Column("UpdatedByDeviceId"), MaxLength(100)]
        public string? UpdatedByDeviceId { get; set; }




    }
}
