/*
 * Two plain data holders that link a recruitment, by its Guid, to a document type code; the second
 * also records whether that document was rejected and the rejection reason.
 */
using System;

namespace EldaTia.App.Core.DataModels
{
    public class ReclutamentoDocumentoSync
    {
        public ReclutamentoDocumentoSync() { }

        public Guid GUID_RECLUTAMENTO { get; set; }

        public string COD_TIPO_DOC { get; set; }
    }

    public class ReclutamentoDocumentoConStatoReclutamentoModel
    {
        public ReclutamentoDocumentoConStatoReclutamentoModel() { }

        public bool SCARTATO { get; set; }

        public string MOTIVO_SCARTO { get; set; }

        public Guid GUID_RECLUTAMENTO { get; set; }

        public string COD_TIPO_DOC { get; set; }
    }
}
