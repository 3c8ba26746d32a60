/*
 * Maps three SQLite tables for recruitment documents. RECLUTAMENTI_DOCS holds documents tied to a
 * recruitment through GUID_RECLUTAMENTO. ANAGRAFICA_DOCUMENTI is the catalogue of document codes
 * with order, optional flag, app availability and size. RECLUTAMENTI_TIPO_DOCUMENTO_DIME stores
 * named byte buffers per document code, with an ordering number. The first two tables are keyed by
 * COD_DOCUMENTO and the third by an integer ID with no AutoIncrement.
 */
using EldaTia.App.Core.DataModels;
using Newtonsoft.Json;
using SQLite;
using System;

namespace EldaTia.App.Core.Models
{
    [Table("RECLUTAMENTI_DOCS")]
    public class ReclutamentiDocumento : VQModelBase
    {
        public ReclutamentiDocumento() { }

        [Column("COD_AZI")]
        public string COD_AZI { get; set; }

        /// <summary>
        /// This is the sole primary key, so the table holds one row per document code whatever the
        /// GUID_RECLUTAMENTO. A second recruitment using the same code collides with the first.
        /// </summary>
        [Column("COD_DOCUMENTO"), PrimaryKey, NotNull]
        public string COD_DOCUMENTO { get; set; }

        [Column("DESCRIZIONE_DOCUMENTO")]
        public string DESCRIZIONE_DOCUMENTO { get; set; }

        [Column("DIRECTORY_NAME")]
        public string DIRECTORY_NAME { get; set; }

        [Column("TIPO_USO")]
        public string TIPO_USO { get; set; }

        [Column("ORDINAMENTO")]
        public int ORDINAMENTO { get; set; }

        [Column("OPZIONALE")]
        public bool OPZIONALE { get; set; }

        [Column("PATH_IMAGE")]
        public string PATH_IMAGE { get; set; }

        [Column("DISPONIBILE_APP")]
        public bool DISPONIBILE_APP { get; set; }

        [Column("COD_TIPO_DOCUMENTO")]
        public string COD_TIPO_DOCUMENTO { get; set; }

        [Column("GUID_RECLUTAMENTO")]
        public Guid GUID_RECLUTAMENTO { get; set; }

        /// <summary>
        /// IsScartato, MotivoScarto and IsSync are stored locally but omitted from JSON.
        /// </summary>
        [Column("SCARTATO"), JsonIgnore]
        public bool? IsScartato { get; set; }

        [Column("MOTIVAZIONE_SCARTO"), JsonIgnore]
        public string MotivoScarto { get; set; }
        
        [Column("SINCRONIZZATO"), JsonIgnore]
        public bool IsSync { get; set; }
    }


    /// <summary>
    /// One catalogue row per document code. WIDTH_DOC and HEIGHT_DOC are optional integers.
    /// </summary>
    [Table("ANAGRAFICA_DOCUMENTI")]
	public class ReclutamentiTipoDocumento : VQModelBase
	{
        public ReclutamentiTipoDocumento() { }

        [Column("COD_AZI")]
		public string COD_AZI { get; set; }

        [Column("COD_DOCUMENTO"), PrimaryKey, NotNull]
        public string COD_DOCUMENTO { get; set; }

		[Column("DESCRIZIONE_DOCUMENTO")]
		public string DESCRIZIONE_DOCUMENTO { get; set; }

		[Column("TIPO_USO")]
		public string TIPO_USO { get; set; }

		[Column("ORDINAMENTO")]
		public int ORDINAMENTO { get; set; }

		[Column("OPZIONALE")]
		public bool OPZIONALE { get; set; }

		[Column("DISPONIBILE_APP")]
		public bool DISPONIBILE_APP { get; set; }

		[Column("WIDTH_DOC")]
		public int? WIDTH_DOC { get; set; }

		[Column("HEIGHT_DOC")]
		public int? HEIGHT_DOC { get; set; }
	}

	[Table("RECLUTAMENTI_TIPO_DOCUMENTO_DIME")]
	public class ReclutamentiTipoDocumentoDime : VQModelBase
	{
        public ReclutamentiTipoDocumentoDime() { }
        /// <summary>
        /// A primary key without AutoIncrement, so each row needs its ID set before insert.
        /// </summary>
        [Column("ID"), PrimaryKey, NotNull]
        public int ID { get; set; }

        [Column("COD_AZI")]
		public string COD_AZI { get; set; }


        [Column("COD_DOCUMENTO")]
		public string COD_DOCUMENTO { get; set; }

		/// <summary>
		/// The property DIMA is stored in the column NOME, so raw SQL queries must use NOME.
		/// </summary>
		[Column("NOME")]
		public string DIMA { get; set; }

		/// <summary>
		/// Raw bytes, which sqlite-net stores as a BLOB column.
		/// </summary>
		[Column("BUFFER")]
		public byte[] BUFFER { get; set; }

		[Column("ORDINE_DIMA")]
		public int ORDINE_DIMA { get; set; }
	}

}
