// Stand-in for the company backend: events, hotels, event types, invitations, auto-beep and participant counters.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

public static class EventRoutes
{
    /// <summary>An event by its device code or its server code.</summary>
    static JObject FindEvento(Call c, params Guid?[] codes) =>
        c.S.Eventi.FirstOrDefault(e => (string)e["COD_AZI"] == c.Me.CodAzi && codes.Any(g => g.HasValue && (Api.G(e["COD_EVENTO"]) == g || Api.G(e["COD_EVENTO_SERVER"]) == g)));

    static JObject Hotel(Call c, JObject ev) => c.S.Hotels.FirstOrDefault(h => (string)h["COD_AZI"] == (string)ev["COD_AZI"] && (string)h["COD_HOTEL"] == (string)ev["COD_HOTEL"]);
    static JObject Tipo(Call c, JObject ev) => c.S.TipiEvento.FirstOrDefault(t => Api.G(t["ID"]) == Api.G(ev["COD_TIPO"]));
    static IEnumerable<JObject> PartecipantiDi(Call c, JObject ev) => c.S.Partecipanti.Where(p => Api.G(p["COD_EVENTO"]) == Api.G(ev["COD_EVENTO"]));

    public static void Register()
    {
        Api.Add("PostCheckEvent", c =>
        {
            var ev = c.Obj("ev");
            // The app reads this string as RootObject {Success, ErrorMessage, EventiSimili}.
            if (Tipo(c, ev) == null)
                return JsonConvert.SerializeObject(new { Success = false, ErrorMessage = "Tipo evento sconosciuto", EventiSimili = new object[0] });
            var day = Api.D(ev["DATA"])?.Date;
            var simili = c.S.Eventi.Where(e => (string)e["COD_AZI"] == c.Me.CodAzi && (string)e["COD_HOTEL"] == (string)ev["COD_HOTEL"]
                                               && Api.D(e["DATA"])?.Date == day && Api.G(e["COD_EVENTO"]) != Api.G(ev["COD_EVENTO"]) && (bool?)e["ELIMINATO"] != true).ToList();
            return JsonConvert.SerializeObject(new { Success = true, ErrorMessage = "", EventiSimili = simili });
        });

        Api.Add("PostSaveEvent", c =>
        {
            var ev = c.Obj("ev");
            var cod = Api.G(ev["COD_EVENTO"]);
            if (cod == null)
                return Tuple.Create("", "Evento senza codice");
            if (Tipo(c, ev) == null)
                return Tuple.Create("", "Tipo evento sconosciuto");
            var stored = FindEvento(c, cod);
            var server = stored != null ? Api.G(stored["COD_EVENTO_SERVER"]) ?? Guid.NewGuid() : Guid.NewGuid();
            if (stored != null)
                c.S.Eventi.Remove(stored);
            ev["COD_AZI"] = c.Me.CodAzi;
            ev["COD_EVENTO_SERVER"] = server;
            ev["SINCRONIZZATO_IL"] = DateTime.Now;
            ev["ELIMINATO"] = null;
            if (string.IsNullOrEmpty((string)ev["COD_AZ"]))
                ev["COD_AZ"] = c.Me.CodInc;
            c.S.Eventi.Add(ev);
            // Item1 is the JSON of the server code (a quoted Guid string).
            return Tuple.Create(JsonConvert.SerializeObject(server.ToString()), "");
        });

        // Success is 200 with an empty body: the QR self-registration treats any content as a failure.
        Api.Add("PostSaveAutoBeep", c =>
        {
            var p = c.Obj("e");
            var ev = FindEvento(c, Api.G(p["COD_EVENTO"]));
            if (ev == null)
                throw new ApiError("Evento non trovato", 404);
            var codInc = ((string)p["COD_INC"])?.ToUpperInvariant();
            if (string.IsNullOrEmpty(codInc))
                throw new ApiError("Codice incaricata mancante");
            c.S.Partecipanti.RemoveAll(x => Api.G(x["COD_EVENTO"]) == Api.G(ev["COD_EVENTO"]) && (string)x["COD_INC"] == codInc);
            p["COD_AZI"] = ev["COD_AZI"];
            p["COD_EVENTO"] = ev["COD_EVENTO"];
            p["COD_INC"] = codInc;
            p["SINCRONIZZATO_IL"] = DateTime.Now;
            c.S.Partecipanti.Add(p);
            return Results.Ok();
        });

        Api.Add("InvitiAdEvento", c =>
            c.S.Inviti.Where(i => i.CodInc == c.Me.CodInc)
                .Select(i => (Invito: i, Ev: FindEvento(c, i.CodEvento)))
                .Where(x => x.Ev != null && (bool?)x.Ev["ELIMINATO"] != true && Api.D(x.Ev["DATA"]) >= DateTime.Today)
                .Select(x =>
                {
                    var h = Hotel(c, x.Ev);
                    return new
                    {
                        COD_EVENTO = x.Invito.CodEvento,
                        STATO = x.Invito.Stato,
                        HOTEL = (string)h?["NOME"],
                        INDIRIZZO = (string)h?["INDIRIZZO"],
                        CAP = (string)h?["CAP"],
                        LOCALITA = (string)h?["LOCALITA"],
                        PROVINCIA = (string)h?["PROVINCIA"],
                        TELEFONO = (string)h?["TELEFONO"],
                        LATITUDINE = (decimal?)h?["LATITUDINE"],
                        LONGITUDINE = (decimal?)h?["LONGITUDINE"],
                        TIPO_EVENTO = (string)Tipo(c, x.Ev)?["DESCRIZIONE"],
                        COD_HOTEL = (string)x.Ev["COD_HOTEL"],
                        NOTE = (string)x.Ev["NOTE"],
                        DATA_EVENTO = Api.D(x.Ev["DATA"]).Value,
                        TITOLO_EVENTO = (string)x.Ev["TITOLO"]
                    };
                }).ToList());

        Api.Add("PostConfermaPartecipazione", c =>
        {
            var stato = c.Int("STATO");
            var ev = FindEvento(c, c.Guid("COD_EVENTO"));
            var invito = ev == null ? null : c.S.Inviti.FirstOrDefault(i => i.CodInc == c.Me.CodInc && i.CodEvento == Api.G(ev["COD_EVENTO"]));
            if (invito == null || stato is not (0 or 1 or 2))
                return false;
            invito.Stato = stato;
            return true;
        });

        Api.Add("GetRecuperaTuttiEventiAz", c =>
            c.S.Eventi.Where(e => (string)e["COD_AZI"] == c.Me.CodAzi && (string)e["COD_AZ"] == c.Me.CodInc)
                .OrderByDescending(e => Api.D(e["DATA"]))
                .Skip(c.Int("skip") ?? 0).Take(c.Int("take") ?? 50)
                .Select(e =>
                {
                    var o = (JObject)e.DeepClone();
                    o["Partecipanti"] = new JArray(PartecipantiDi(c, e).Select(p => new JObject
                    {
                        ["COD_AZI"] = p["COD_AZI"], ["COD_EVENTO"] = p["COD_EVENTO"], ["COD_INC"] = p["COD_INC"], ["CREATO_IL"] = p["CREATO_IL"],
                        ["SINCRONIZZATO_IL"] = p["SINCRONIZZATO_IL"], ["BARCODE_LETTO"] = p["BARCODE_LETTO"],
                        ["ULTIMA_LATITUDINE"] = p["ULTIMA_LATITUDINE"], ["ULTIMA_LONGITUDINE"] = p["ULTIMA_LONGITUDINE"]
                    }));
                    return o;
                }).ToList());

        Api.Add("PostConvocaPartecipanti", c =>
        {
            var ev = FindEvento(c, c.Guid("COD_EVENTO"));
            var ag = c.Str("COD_AG");
            var gruppo = c.S.Agents.Where(a => a.CodAzi == c.Me.CodAzi && (a.CodAg == ag || a.CodInc == ag)).ToList();
            if (ev == null || gruppo.Count == 0)
                return false;
            var cod = Api.G(ev["COD_EVENTO"]).Value;
            foreach (var a in gruppo.Where(a => !c.S.Inviti.Any(i => i.CodEvento == cod && i.CodInc == a.CodInc)))
                c.S.Inviti.Add(new Invito { CodEvento = cod, CodAg = ag, CodInc = a.CodInc });
            return true;
        });

        Api.Add("GetMonitorConvocazioni", c =>
        {
            var ev = FindEvento(c, c.Guid("COD_EVENTO"));
            if (ev == null)
                return new List<object>();
            return c.S.Inviti.Where(i => i.CodEvento == Api.G(ev["COD_EVENTO"]))
                .Select(i => new { NOME = c.S.AgentByCode(c.Me.CodAzi, i.CodInc)?.Nome, COD_INC = i.CodInc, STATO = i.Stato, COD_AG = i.CodAg })
                .ToList<object>();
        });

        Api.Add("PostRecuperaAG", c =>
            c.S.Agents.Where(a => a.CodAzi == c.Me.CodAzi && c.S.Agents.Any(m => m.CodAg == a.CodInc))
                .Select(a => new { NOME = a.Nome, COD_INC = a.CodInc, STATO = (int?)null, COD_AG = a.CodInc }).ToList());

        Api.Add("GetEventiVicinanze", c =>
        {
            double lat = (double)(c.Dec("lat") ?? 0), lng = (double)(c.Dec("lng") ?? 0);
            return c.S.Eventi.Where(e => (string)e["COD_AZI"] == c.Me.CodAzi && (bool?)e["ELIMINATO"] != true && Api.D(e["DATA"])?.Date == DateTime.Today)
                .Select(e => (Ev: e, H: Hotel(c, e)))
                .Where(x => x.H != null)
                .Select(x => (x.Ev, x.H, Km: Store.Km(lat, lng, (double)x.H["LATITUDINE"], (double)x.H["LONGITUDINE"])))
                .Where(x => x.Km <= 2)
                .OrderBy(x => x.Km)
                .Select(x =>
                {
                    var start = Api.D(x.Ev["DATA"]).Value;
                    return new JObject
                    {
                        ["distanza"] = (float)x.Km, ["cod_evento"] = x.Ev["COD_EVENTO"], ["cod_hotel"] = x.Ev["COD_HOTEL"],
                        ["data_inizio"] = start, ["data_fine"] = start.AddHours((int?)Tipo(c, x.Ev)?["DURATA_TIMER"] ?? 2),
                        ["cod_az"] = x.Ev["COD_AZ"], ["nome"] = x.H["NOME"], ["ind"] = x.H["INDIRIZZO"], ["loc"] = x.H["LOCALITA"],
                        ["cap"] = x.H["CAP"], ["prov"] = x.H["PROVINCIA"], ["lat"] = x.H["LATITUDINE"], ["long"] = x.H["LONGITUDINE"],
                        ["nome_az"] = c.S.AgentByCode(c.Me.CodAzi, (string)x.Ev["COD_AZ"])?.Nome
                    };
                }).ToList();
        });

        Api.Add("GetHotels", c => c.S.Hotels.Where(h => (string)h["COD_AZI"] == c.Me.CodAzi && (bool)h["VISIBILE"]).ToList());

        Api.Add("GetTipologie", c => c.S.TipiEvento.Where(t => (string)t["COD_AZI"] == c.Me.CodAzi).ToList());

        Api.Add("RecuperaBeepateContatoriEvento", c =>
        {
            var ev = FindEvento(c, c.Guid("COD_EVENTO_SERVER"), c.Guid("COD_EVENTO")) ?? throw new ApiError("Evento non trovato", 404);
            var list = PartecipantiDi(c, ev).Select(p => new
            {
                CodIncaricata = (string)p["COD_INC"],
                Nome = c.S.AgentByCode((string)ev["COD_AZI"], (string)p["COD_INC"])?.Nome,
                Creato_il = Api.D(p["CREATO_IL"]),
                Barcode_letto = (string)p["BARCODE_LETTO"]
            }).ToArray();
            return new { ListBeeppateEvento = list, NumBeeppateEventoServer = (int?)list.Length };
        });
    }
}
