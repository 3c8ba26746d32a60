/*
 * Maps a hotel record to the SQLite table E_HOTELS, keyed by COD_HOTEL, a string of up to 30
 * characters. Only COD_AZI and COD_HOTEL are required. The address, contact and note columns
 * declare maximum lengths, and the coordinates are nullable, so a hotel without a position stores
 * nulls.
 */
using SQLite;
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Core.Models
{
	[Table("E_HOTELS")]
	public class Hotels : VQModelBase
	{
        /// <summary>
        /// Defaults to true, so a Hotels built in code is visible unless set otherwise.
        /// </summary>
        [Column("VISIBILE")]
		public bool VISIBILE { get; set; } = true;
		
        public Hotels() { }

		[Column("COD_AZI"), MaxLength(5), NotNull]
		public string COD_AZI { get; set; }
		/// <summary>
		/// This string is the sole primary key, so a second row with the same code violates the
		/// key.
		/// </summary>
		[Column("COD_HOTEL"), PrimaryKey, MaxLength(30), NotNull]
		public string COD_HOTEL { get; set; }
		[Column("CATENA"), MaxLength(50)]
		public string CATENA { get; set; }
		[Column("NOME"), MaxLength(50)]
		public string NOME { get; set; }
		[Column("INDIRIZZO"), MaxLength(60)]
		public string INDIRIZZO { get; set; }
		[Column("CAP"), MaxLength(5)]
		public string CAP { get; set; }
		[Column("TELEFONO"), MaxLength(20)]
		public string TELEFONO { get; set; }
		[Column("FAX"), MaxLength(20)]
		public string FAX { get; set; }
		[Column("LOCALITA"), MaxLength(80)]
		public string LOCALITA { get; set; }
		[Column("EMAIL"), MaxLength(150)]
		public string EMAIL { get; set; }
		[Column("PROVINCIA"), MaxLength(2)]
		public string PROVINCIA { get; set; }
		[Column("CONTATTO_1"), MaxLength(80)]
		public string CONTATTO_1 { get; set; }
		[Column("CONTATTO_2"), MaxLength(80)]
		public string CONTATTO_2 { get; set; }
		[Column("CONTATTO_3"), MaxLength(80)]
		public string CONTATTO_3 { get; set; }
		[Column("NOTE"), MaxLength(200)]
		public string NOTE { get; set; }
		[Column("LATITUDINE")]
		public double? LATITUDINE { get; set; }
		[Column("LONGITUDINE")]
		public double? LONGITUDINE { get; set; }
	}
}
