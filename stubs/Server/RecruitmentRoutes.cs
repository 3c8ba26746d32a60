// Stand-in for the company backend: recruitment (recruit data, document upload, states, rejected documents, document types).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

public static class RecruitmentRoutes
{
    static readonly Dictionary<string, string> Stati = new()
    {
        ["W"] = "In attesa dei documenti", ["A"] = "Inviato, in attesa di verifica", ["R"] = "Documenti da ricaricare",
        ["C"] = "Confermato", ["D"] = "Scartato", ["S"] = "Sospeso"
    };
    static bool Closed(JObject r) => (string)r["RECLUTAMENTO_STATO"] is "C" or "D" or "S";

    static JObject Recluta(Call c, Guid? guid) =>
        c.S.Reclutamenti.FirstOrDefault(r => (string)r["COD_AZI"] == c.Me.CodAzi && Api.G(r["GUID_RECLUTAMENTO"]) == guid);

    static IEnumerable<JObject> Documenti(Call c, Guid? guid) => c.S.DocumentiRecluta.Where(d => Api.G(d["GUID_RECLUTAMENTO"]) == guid);

    static void SetStato(JObject r, string stato)
    {
        r["RECLUTAMENTO_STATO"] = stato;
        r["RECLUTAMENTO_DESCRIZIONE"] = Stati[stato];
    }

    /// <summary>R while a document is rejected, A once every required document is in, W before.</summary>
    static void Ricalcola(Call c, JObject r)
    {
        var guid = Api.G(r["GUID_RECLUTAMENTO"]);
        var docs = Documenti(c, guid).ToList();
        var richiesti = c.S.TipiDocumento.Where(t => (string)t["COD_AZI"] == (string)r["COD_AZI"] && (bool)t["DISPONIBILE_APP"] && !(bool)t["OPZIONALE"]).Select(t => (string)t["COD_DOCUMENTO"]);
        if (docs.Any(d => (bool)d["SCARTATO"]))
            SetStato(r, "R");
        else if (richiesti.All(t => docs.Any(d => (string)d["COD_TIPO_DOC"] == t)))
            SetStato(r, "A");
        else
            SetStato(r, "W");
    }

    public static void Register()
    {
        Api.Add("UploadDatiAnagraficiReclutamento", c =>
        {
            var recluta = c.Obj("recluta");
            var guid = Api.G(recluta["GUID_RECLUTAMENTO"]);
            if (guid == null || guid == Guid.Empty)
                return false;
            var old = Recluta(c, guid);
            if (old != null && Closed(old))
                return false;
            recluta["COD_AZI"] = c.Me.CodAzi;
            recluta["COD_INC"] = old?["COD_INC"] ?? c.Me.CodInc;
            if (old != null)
                c.S.Reclutamenti.Remove(old);
            c.S.Reclutamenti.Add(recluta);
            Ricalcola(c, recluta);
            return true;
        });

        Api.Add("UploadSingoloDocumentoGenerico", c =>
        {
            JObject meta;
            try { meta = JObject.Parse(c.Str("json") ?? "{}"); }
            catch (JsonException) { return Tuple.Create(false, "Dati del documento non validi"); }
            var guid = Api.G(meta["GUID_RECLUTAMENTO"]);
            var tipo = (string)meta["COD_TIPO_DOC"];
            var r = Recluta(c, guid);
            if (r == null)
                return Tuple.Create(false, "Reclutamento non trovato");
            if (Closed(r))
                return Tuple.Create(false, "Reclutamento non modificabile");
            if (!c.S.TipiDocumento.Any(t => (string)t["COD_DOCUMENTO"] == tipo))
                return Tuple.Create(false, "Tipo documento sconosciuto");
            if (c.File == null || c.File.Length == 0)
                return Tuple.Create(false, "File vuoto");
            c.S.DocumentiRecluta.RemoveAll(d => Api.G(d["GUID_RECLUTAMENTO"]) == guid && (string)d["COD_TIPO_DOC"] == tipo);
            c.S.DocumentiRecluta.Add(new JObject
            {
                ["GUID_RECLUTAMENTO"] = guid, ["COD_TIPO_DOC"] = tipo, ["SCARTATO"] = false, ["MOTIVO_SCARTO"] = "",
                ["FILE_NAME"] = c.Str("fileName"), ["BUFFER"] = c.File
            });
            Ricalcola(c, r);
            return Tuple.Create(true, "");
        });

        Api.Add("GetStatoReclutamento", c =>
        {
            var r = Recluta(c, c.Guid("guidReclutamento"));
            return r == null ? Tuple.Create("NOT_SYNCED", "Non ancora inviato") : Tuple.Create((string)r["RECLUTAMENTO_STATO"], (string)r["RECLUTAMENTO_DESCRIZIONE"]);
        });

        Api.Add("RecuperaListStatoReclutamento", c =>
        {
            var req = c.Obj("listGuidReclutamenti");
            var guids = (req["LIST_GUID_RECLUTAMENTO"] as JArray ?? new JArray()).Select(Api.G).ToList();
            return c.S.Reclutamenti.Where(r => (string)r["COD_AZI"] == c.Me.CodAzi && guids.Contains(Api.G(r["GUID_RECLUTAMENTO"])))
                .Select(r => new { COD_AZI = (string)r["COD_AZI"], GUID_RECLUTAMENTO = Api.G(r["GUID_RECLUTAMENTO"]), ID_STATO = (string)r["RECLUTAMENTO_STATO"], DESCRIZIONE_STATO = (string)r["RECLUTAMENTO_DESCRIZIONE"] })
                .ToList();
        });

        Api.Add("RecuperaDocumentiReclutamento", c =>
            Recluta(c, c.Guid("guidReclutamento")) == null ? new List<object>() :
            Documenti(c, c.Guid("guidReclutamento")).Select(d => (object)new { SCARTATO = (bool)d["SCARTATO"], MOTIVO_SCARTO = (string)d["MOTIVO_SCARTO"], GUID_RECLUTAMENTO = Api.G(d["GUID_RECLUTAMENTO"]), COD_TIPO_DOC = (string)d["COD_TIPO_DOC"] }).ToList());

        Api.Add("RecuperaTipoDocumentiNonValidi", c =>
            Recluta(c, c.Guid("guidReclutamento")) == null ? new List<object>() :
            Documenti(c, c.Guid("guidReclutamento")).Where(d => (bool)d["SCARTATO"]).Select(d => (object)new { COD_TIPO_DOC = (string)d["COD_TIPO_DOC"], DESCRIZIONE = (string)d["MOTIVO_SCARTO"] }).ToList());

        Api.Add("DownloadDocumentiReclutaNonValidi", c =>
            Recluta(c, c.Guid("guidReclutamento")) == null ? new List<object>() :
            Documenti(c, c.Guid("guidReclutamento")).Where(d => (bool)d["SCARTATO"]).Select(d => (object)new
            {
                COD_TIPO_DOC = (string)d["COD_TIPO_DOC"],
                DESCRIZIONE = System.Text.Encoding.UTF8.GetBytes((string)c.S.TipiDocumento.FirstOrDefault(t => (string)t["COD_DOCUMENTO"] == (string)d["COD_TIPO_DOC"])?["DESCRIZIONE_DOCUMENTO"] ?? ""),
                BUFFER = Convert.ToBase64String((byte[])d["BUFFER"]),
                ERROR_MSG = (string)d["MOTIVO_SCARTO"]
            }).ToList());

        Api.Add("DownloadDocumentoReclutamento", c =>
        {
            var doc = Recluta(c, c.Guid("guidReclutamento")) == null ? null
                : Documenti(c, c.Guid("guidReclutamento")).FirstOrDefault(d => (string)d["COD_TIPO_DOC"] == c.Str("codTipoDoc"));
            return (byte[])doc?["BUFFER"] ?? throw new ApiError("Documento non trovato", 404);
        });

        Api.Add("GetElencoTipologiaDocumento", c =>
            c.S.TipiDocumento.Where(t => (string)t["COD_AZI"] == c.Me.CodAzi && (string)t["TIPO_USO"] == c.Str("tipoUso") && (!c.Bool("disponibileApp") || (bool)t["DISPONIBILE_APP"]))
                .OrderBy(t => (int)t["ORDINAMENTO"]).ToList());

        Api.Add("GetTipologiaDocumento", c =>
        {
            var t = c.S.TipiDocumento.FirstOrDefault(x => (string)x["COD_AZI"] == c.Me.CodAzi && (string)x["COD_DOCUMENTO"] == c.Str("codTipoDoc"))
                    ?? throw new ApiError("Tipo documento non trovato", 404);
            return new
            {
                COD_AZI = (string)t["COD_AZI"], COD_DOCUMENTO = (string)t["COD_DOCUMENTO"], DESCRIZIONE_DOCUMENTO = (string)t["DESCRIZIONE_DOCUMENTO"],
                DIRECTORY_NAME = (string)t["COD_DOCUMENTO"], TIPO_USO = (string)t["TIPO_USO"], ORDINAMENTO = (int)t["ORDINAMENTO"], OPZIONALE = (bool)t["OPZIONALE"],
                PATH_IMAGE = "", DISPONIBILE_APP = (bool)t["DISPONIBILE_APP"], COD_TIPO_DOCUMENTO = (string)t["COD_DOCUMENTO"], GUID_RECLUTAMENTO = Guid.Empty
            };
        });
    }
}
