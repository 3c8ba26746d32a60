namespace EldaTia.App.Core.DataModels
{
    // Riepilogo:
    //     Classe per la sincronizzazione dei tipi documenti dei reclutamenti
    public class ReclutamentiTipoDocumentoSync
    {
        public ReclutamentiTipoDocumentoSync() { }

        // Codice : codice azienda
        public string COD_AZI { get; set; }
        // Codice: tipo documento
        public string COD_DOCUMENTO { get; set; }
        // Descrizione: dscrizione del documento
        public string DESCRIZIONE_DOCUMENTO { get; set; }
        // Tipo uso del documento (fronte retro, preferibilmente uno solo, ecc...)
        public string TIPO_USO { get; set; }
        // Ordinamento dei documenti
        public int ORDINAMENTO { get; set; }
        // Indica se il documento è opzionale
        public bool OPZIONALE { get; set; }
        // Indica se il documento è disponibile per l'app
        public bool DISPONIBILE_APP { get; set; }
        // Larghezza delle dime
        public int? WIDTH_DOC { get; set; }
        // Altezza delle dime
        public int? HEIGHT_DOC { get; set; }
        // Lista delle dime associate al documento
        public ReclutamentiTipoDocumentoSyncDima[] LIST_DIME_DOC { get; set; }
    }

    /// <summary>
    /// Template attached to a document type, shown in ORDINE_DIMA order; BUFFER carries its raw
    /// bytes.
    /// </summary>
    public class ReclutamentiTipoDocumentoSyncDima
    {
        public ReclutamentiTipoDocumentoSyncDima() { }

        // Id della dima
        public int ID_DIMA { get; set; }

        // Nome della dima
        public string NOME { get; set; }

        // Buffer dell'int
        public byte[] BUFFER { get; set; }

        // Ordine in cui mostrare la dima
        public int ORDINE_DIMA { get; set; }
    }
}
