using System;

namespace EldaTia.App.Core.DataModels
{
    /// <summary>
    /// Special sale open to the user, as the server lists it. LISTA_SETTIMANE holds the weeks the
    /// sale can be booked for, separated by ';'.
    /// </summary>
    public class VenditeSpecialiAttiveTotali
    {
        public VenditeSpecialiAttiveTotali() { }

        public string COD_AZI { get; set; }
        public string SIGLA { get; set; }
        public string COD_VSP { get; set; }
        public string COD_ART { get; set; }
        public string DES_ART { get; set; }
        public string DESCR_VSP { get; set; }
        public bool OPEN_VSP { get; set; }
        public string LISTA_SETTIMANE { get; set; }
        public string IMAGE_URL { get; set; }
        public string IMAGE_THUMB_URL { get; set; }

        /// <summary>
        /// The weeks of LISTA_SETTIMANE in their order; empty when there are none.
        /// </summary>
        public string[] GetArrayListaSettimane()
        {
            if (string.IsNullOrEmpty(LISTA_SETTIMANE))
                return new string[0];
            return LISTA_SETTIMANE.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }
    }
}
