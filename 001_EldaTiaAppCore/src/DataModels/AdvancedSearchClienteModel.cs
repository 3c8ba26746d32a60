/*
 * Holds one row of an advanced client search result: identity, name, town and province, contact
 * details, Fatturato as text, last contact date, an optional distance and the IsPDC flag.
 */
using System;

namespace EldaTia.App.Core.DataModels
{
    public class AdvancedSearchClienteModel
    {
        public Guid IdCliente { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string Comune { get; set; }
        public string Provincia { get; set; }
        public string Email { get; set; }
        public string Telefono { get; set; }
        public string Cellulare { get; set; }
        public string Fatturato { get; set; }
        public DateTime? DataUltimoContatto { get; set; }
        public double? Distanza { get; set; }
        public bool IsPDC { get; set; }
    }
}
