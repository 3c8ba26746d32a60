/*
 * SQLite-net entity mapped to table RECLUTA, one row per record keyed by a Guid, holding personal
 * data, birth details, residence and domicile addresses, contacts and a status code in
 * RECLUTAMENTO_STATO. Three methods read that status: CanEdit tests the instance's own value,
 * CanEditThisRecruitment applies the same test to any string, and IsValid_RECLUTAMENTO_STATO
 * checks it against a wider set of accepted codes. A null or empty status counts as both editable
 * and valid.
 */
using System;
using SQLite;

namespace EldaTia.App.Core.Models
{
    [Table("RECLUTA")]
    public class Reclutamento : VQModelBase
    {
        public Reclutamento() { }

        /// <summary>
        /// MaxLength only shapes the column declaration when SQLite-net creates the table; SQLite
        /// itself does not reject longer text.
        /// </summary>
        [Column("COD_AZI")]
        [MaxLength(5)]
        public string? COD_AZI { get; set; }

        [Column("GUID_RECLUTAMENTO")]
        [PrimaryKey]
        [NotNull]
        public Guid GUID_RECLUTAMENTO { get; set; }

        [Column("COD_INC_RECL")]
        public string? COD_INC_RECL { get; set; }

        [Column("COD_AG_LANCIO")]
        public string? COD_AG_LANCIO { get; set; }

        [Column("NOME")]
        public string? NOME { get; set; }

        [Column("COGNOME")]
        public string? COGNOME { get; set; }

        [Column("NAZIONE_NASCITA")]
        public string? NAZIONE_NASCITA { get; set; }

        [Column("LUOGO_NASCITA")]
        public string? LUOGO_NASCITA { get; set; }

        [Column("PROV_NASCITA")]
        public string? PROV_NASCITA { get; set; }

        [Column("DATA_NASCITA")]
        public DateTime? DATA_NASCITA { get; set; }

        [Column("INDIRIZZO")]
        public string? INDIRIZZO { get; set; }

        [Column("NUMERO")]
        public string? NUMERO { get; set; }

        [Column("LOCALITA")]
        public string? LOCALITA { get; set; }

        [Column("PROVINCIA")]
        public string? PROVINCIA { get; set; }

        [Column("CAP")]
        public string? CAP { get; set; }

        [Column("CF")]
        public string? CF { get; set; }

        [Column("SESSO")]
        public string? SESSO { get; set; }

        [Column("TELEFONO")]
        public string? TELEFONO { get; set; }

        [Column("EMAIL")]
        public string? EMAIL { get; set; }

        [Column("FAX")]
        public string? FAX { get; set; }

        [Column("CELLULARE")]
        public string? CELLULARE { get; set; }

        /// <summary>
        /// STATO is a separate column from RECLUTAMENTO_STATO; none of the methods below read it.
        /// </summary>
        [Column("STATO")]
        public string? STATO { get; set; }

        [Column("COD_CAT")]
        public string? COD_CAT { get; set; }

        /// <summary>
        /// The domicile fields mirror the residence address fields above, one column each.
        /// </summary>
        [Column("INDIRIZZO_DOMICILIO")]
        public string? INDIRIZZO_DOMICILIO { get; set; }

        [Column("NUMERO_DOMICILIO")]
        public string? NUMERO_DOMICILIO { get; set; }

        [Column("LOCALITA_DOMICILIO")]
        public string? LOCALITA_DOMICILIO { get; set; }

        [Column("PROVINCIA_DOMICILIO")]
        public string? PROVINCIA_DOMICILIO { get; set; }

        [Column("CAP_DOMICILIO")]
        public string? CAP_DOMICILIO { get; set; }

        [Column("RECLUTAMENTO_STATO")]
        public string? RECLUTAMENTO_STATO { get; set; }
        
        [Column("RECLUTAMENTO_DESCRIZIONE")]
        public string? RECLUTAMENTO_DESCRIZIONE { get; set; }

        /// <summary>
        /// Unlike DATA_NASCITA this is not nullable, so a record never given a creation time holds
        /// DateTime.MinValue.
        /// </summary>
        [Column("CREATO_IL")]
        public DateTime CREATO_IL { get; set; }

        /// <summary>
        /// Returns true for "A", "R", "W", "NOT_SYNCED", null or empty; string.Equals is ordinal
        /// and case-sensitive, so "a" or "A " give false, and the valid codes "C", "D" and "S" are
        /// not editable.
        /// </summary>
        public bool CanEdit()
        {
            return string.Equals(RECLUTAMENTO_STATO, "A") || string.Equals(RECLUTAMENTO_STATO, "R") || string.Equals(RECLUTAMENTO_STATO, "W") || string.Equals(RECLUTAMENTO_STATO, "NOT_SYNCED") || string.IsNullOrEmpty(RECLUTAMENTO_STATO);
        }

        /// <summary>
        /// Same list as CanEdit but on a passed value, so a status can be checked without an
        /// instance; the two lists must be changed together to stay in step.
        /// </summary>
        public static bool CanEditThisRecruitment(string _check_RECLUTAMENTO_STATO)
        {
            return string.Equals(_check_RECLUTAMENTO_STATO, "A") || string.Equals(_check_RECLUTAMENTO_STATO, "R") || string.Equals(_check_RECLUTAMENTO_STATO, "W") || string.Equals(_check_RECLUTAMENTO_STATO, "NOT_SYNCED") || string.IsNullOrEmpty(_check_RECLUTAMENTO_STATO);
        }

        /// <summary>
        /// Accepts the editable set plus "C", "D" and "S"; any other value, for example "X",
        /// returns false, while null or empty is still valid.
        /// </summary>
        public static bool IsValid_RECLUTAMENTO_STATO(string _check_RECLUTAMENTO_STATO)
        {
            return string.Equals(_check_RECLUTAMENTO_STATO, "A") || string.Equals(_check_RECLUTAMENTO_STATO, "C") || string.Equals(_check_RECLUTAMENTO_STATO, "D") || string.Equals(_check_RECLUTAMENTO_STATO, "R") || string.Equals(_check_RECLUTAMENTO_STATO, "S") || string.Equals(_check_RECLUTAMENTO_STATO, "W") || string.Equals(_check_RECLUTAMENTO_STATO, "NOT_SYNCED") || string.IsNullOrEmpty(_check_RECLUTAMENTO_STATO);
        }
    }
}
