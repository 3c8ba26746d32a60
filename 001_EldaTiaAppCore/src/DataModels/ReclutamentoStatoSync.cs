/*
 * ReclutamentiStatiSync groups a company code with a list of recruitment Guids, while
 * ReclutamentoStato pairs one company code and recruitment Guid with a state id and its
 * description.
 */
using System;
using System.Collections.Generic;

namespace EldaTia.App.Core.DataModels
{
    public class ReclutamentiStatiSync
    {
        public ReclutamentiStatiSync() { }

        public string COD_AZI { get; set; }

        public List<Guid> LIST_GUID_RECLUTAMENTO { get; set; }
    }
    public class ReclutamentoStato
    {
        public ReclutamentoStato() { }

        public string COD_AZI { get; set; }

        public Guid GUID_RECLUTAMENTO { get; set; }

        public string ID_STATO { get; set; }

        public string DESCRIZIONE_STATO { get; set; }
    }
}
