/*
 * Maps one activation period of a hotel to E_HOTELS_ATTIVAZIONI. The period links to a hotel
 * through COD_HOTEL and is keyed by a Guid that the caller supplies, since there is no
 * AutoIncrement.
 */
using SQLite;
using System;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Core.Models
{
	[Table("E_HOTELS_ATTIVAZIONI")]
	public class HotelsAttivazioni : VQModelBase
    {
        public HotelsAttivazioni() { }
        [Column("ID"), PrimaryKey, NotNull]
        public Guid ID { get; set; }
        [Column("COD_AZI"), MaxLength(5), NotNull]
		public string COD_AZI { get; set; }
		[Column("COD_HOTEL"), MaxLength(30), NotNull]
		public string COD_HOTEL { get; set; }
		[Column("DATA_ATTIVAZIONE"), NotNull]
		public DateTime DATA_ATTIVAZIONE { get; set; }
		/// <summary>
		/// Nullable, so a period can have a start and no end, whereas DATA_ATTIVAZIONE is required.
		/// </summary>
		[Column("DATA_DISATTIVAZIONE")]
		public DateTime? DATA_DISATTIVAZIONE { get; set; }
	}
}
