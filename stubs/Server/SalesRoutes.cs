// Stand-in for the company backend: special sales, routes (tratte), orders, customer purchases and search, appointments.
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

public static class SalesRoutes
{
    static JObject Vendita(Call c, string codAzi, Func<JObject, bool> match) =>
        c.S.VenditeSpeciali.FirstOrDefault(v => (string)v["COD_AZI"] == (codAzi ?? c.Me.CodAzi) && match(v));

    static object Esito(bool ok, string risposta, string codice = "") => new { Esito = ok, Risposta = risposta, Codice = codice };

    /// <summary>Orders of an agent are visible to her and to her group leader.</summary>
    static bool MayRead(Call c, string codInc) =>
        codInc == c.Me.CodInc || c.S.AgentByCode(c.Me.CodAzi, codInc)?.CodAg == c.Me.CodInc;

    static IEnumerable<JObject> Clienti(Call c) =>
        SyncRoutes.Visible(c.S, c.Me, "CLIENTI").Select(r => r.Data).Where(r => r["Deleted"] == null || r["Deleted"].Type == JTokenType.Null);

    public static void Register()
    {
        // ---- special sales ----
        Api.Add("GetAvailableSpecialSales", c =>
            c.S.VenditeSpeciali.Where(v => (string)v["COD_AZI"] == c.Me.CodAzi && ((bool)v["OPEN_VSP"] || c.Bool("loadClosedVS")))
                .Select(v =>
                {
                    var o = (JObject)v.DeepClone();
                    o["IMAGE_URL"] = c.BaseUrl + "web/images/" + v["IMAGE"] + ".png";
                    o["IMAGE_THUMB_URL"] = c.BaseUrl + "web/images/" + v["IMAGE"] + ".png?thumb=1";
                    return o;
                }).ToList());

        Api.Add("PostPrenotaVenditaSpeciale", c =>
        {
            var vs = Vendita(c, c.Str("COD_AZI"), v => (string)v["SIGLA"] == c.Str("SIGLA"));
            var week = c.Str("dateSettimana");
            int numero = c.Int("numero") ?? 0;
            if (vs == null)
                return Esito(false, "Vendita speciale non trovata");
            if (!(bool)vs["OPEN_VSP"])
                return Esito(false, "Vendita speciale chiusa");
            if (!((string)vs["LISTA_SETTIMANE"]).Split(';').Contains(week))
                return Esito(false, "Settimana non prevista per questa vendita speciale");
            var key = (c.Me.CodInc, (string)vs["COD_VSP"], week);
            c.S.Prenotazioni.TryGetValue(key, out var mine);
            if (mine + numero < 0)
                return Esito(false, "Non ci sono abbastanza pezzi prenotati da togliere");
            var booked = c.S.Prenotazioni.Where(p => p.Key.codVsp == key.Item2).Sum(p => p.Value);
            if (numero > 0 && booked + numero > (int)vs["DISPONIBILITA"])
                return Esito(false, $"Disponibilità esaurita: restano {(int)vs["DISPONIBILITA"] - booked} pezzi");
            c.S.Prenotazioni[key] = mine + numero;
            return Esito(true, "", "CODE_NO_MSG");
        });

        Api.Add("PostAnnullaVenditaSpeciale", c =>
        {
            var vs = Vendita(c, c.Str("COD_AZI"), v => (string)v["SIGLA"] == c.Str("SIGLA"));
            var key = (c.Me.CodInc, (string)vs?["COD_VSP"], c.Str("dateSettimana"));
            if (vs == null || !c.S.Prenotazioni.TryGetValue(key, out var n) || n == 0)
                return Esito(false, "Nessuna prenotazione da annullare");
            if (!(bool)vs["OPEN_VSP"])
                return Esito(false, "Vendita speciale chiusa");
            c.S.Prenotazioni.Remove(key);
            return Esito(true, $"Prenotazione annullata ({n} pezzi)");
        });

        Api.Add("GetVenditeSpecialiSaldo", c =>
        {
            var vs = Vendita(c, null, v => (string)v["COD_VSP"] == c.Str("COD_VSP"));
            if (vs == null)
                return -1;
            return c.S.Prenotazioni.TryGetValue((c.Me.CodInc, (string)vs["COD_VSP"], c.Str("SETTIMANA")), out var n) ? n : 0;
        });

        Api.Add("GetCurrentWeek", c => c.S.CurrentWeek);

        // ---- routes (tratte) of the group leader's incaricate ----
        Api.Add("GetTratte", c =>
        {
            var week = c.S.CurrentWeek;
            var mine = c.S.Tratte.Where(t => t.CodAzi == c.Me.CodAzi && t.CodAg == c.Me.CodInc).ToList();
            return new
            {
                Week_Copy = mine.Select(t => t.Week).Where(w => w != week).Distinct().OrderByDescending(w => w).ToList(),
                Week = new { Current = week, Opened = c.S.IsWeekOpen(week) },
                Tratte = c.S.TratteCodici,
                Inc = c.S.Agents.Where(a => a.CodAzi == c.Me.CodAzi && a.CodAg == c.Me.CodInc).Select(a =>
                {
                    var t = mine.FirstOrDefault(x => x.Week == week && x.Code == a.CodInc);
                    return new { Code = a.CodInc, Name = a.Nome, AddressCode = t?.AddressCode, Recluta = t?.Recluta ?? false, AddressNotes = t?.AddressNotes, Status = t?.Status, IsRegularAddress = t?.IsRegularAddress ?? true };
                }).ToList()
            };
        });

        Api.Add("CopiaTratte", c =>
        {
            var week = c.Str("weekToCopy");
            return new
            {
                Week = week,
                Inc = c.S.Tratte.Where(t => t.CodAzi == c.Me.CodAzi && t.CodAg == c.Me.CodInc && t.Week == week)
                    .Select(t => new { t.Code, t.Name, t.AddressCode, t.Recluta, t.IsRegularAddress }).ToList()
            };
        });

        Api.Add("ConfirmTratte", c =>
        {
            var rm = c.Obj("requestModel");
            var week = (string)rm["week"] ?? c.S.CurrentWeek;
            var codAg = (string)rm["codAg"] ?? c.Me.CodInc;
            if (!c.S.IsWeekOpen(week))
                return new { Success = false, Message = "La settimana è chiusa: le tratte non sono più modificabili", BlockTratte = true };
            var incs = (rm["inc"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            foreach (var i in incs)
            {
                var a = c.S.AgentByCode(c.Me.CodAzi, (string)i["code"]);
                if (a == null || a.CodAg != codAg)
                    return new { Success = false, Message = $"L'incaricata {(string)i["code"]} non appartiene al gruppo", BlockTratte = false };
                var addr = (string)i["addressCode"];
                if (string.IsNullOrWhiteSpace((string)i["addressNotes"])) // copied routes come without notes: keep those of the copied week
                    i["addressNotes"] = c.S.Tratte.Where(t => t.CodAzi == c.Me.CodAzi && t.CodAg == codAg && t.Code == (string)i["code"] && t.AddressCode == addr && t.Week != week).OrderByDescending(t => t.Week).FirstOrDefault()?.AddressNotes;
                if (!c.S.TratteCodici.Any(t => (string)t["Code"] == addr))
                    return new { Success = false, Message = $"Tratta sconosciuta per {a.Nome.Replace("  ", " ")}", BlockTratte = false };
                if (addr == "ZZ/ALTRO" && string.IsNullOrWhiteSpace((string)i["addressNotes"]))
                    return new { Success = false, Message = $"Indicare il luogo per {a.Nome.Replace("  ", " ")}", BlockTratte = false };
            }
            foreach (var i in incs)
            {
                c.S.Tratte.RemoveAll(t => t.CodAzi == c.Me.CodAzi && t.CodAg == codAg && t.Week == week && t.Code == (string)i["code"]);
                c.S.Tratte.Add(new Tratta
                {
                    CodAzi = c.Me.CodAzi, CodAg = codAg, Week = week, Code = (string)i["code"], Name = c.S.AgentByCode(c.Me.CodAzi, (string)i["code"]).Nome,
                    AddressCode = (string)i["addressCode"], AddressNotes = (string)i["addressNotes"], AddressType = (string)i["addressType"],
                    IsRegularAddress = (bool?)i["IsRegularAddress"] ?? false, Status = "C"
                });
            }
            return new { Success = true, Message = $"Tratte confermate: {incs.Count}", BlockTratte = false };
        });

        // ---- orders ----
        Api.Add("GetOrdersItemsAsync", c =>
        {
            var codInc = c.Str("codInc") ?? c.Me.CodInc;
            if (!MayRead(c, codInc))
                return new List<JObject>();
            return c.S.Ordini.Where(o => (string)o["CodAzi"] == c.Me.CodAzi && (string)o["CodInc"] == codInc)
                .OrderByDescending(o => (string)o["CodWeek"]).Skip(c.Int("skip") ?? 0).Take(c.Int("take") ?? 50).ToList();
        });

        Api.Add("GetOrdersCountAsync", c =>
        {
            var codInc = c.Str("codInc") ?? c.Me.CodInc;
            return MayRead(c, codInc) ? c.S.Ordini.Count(o => (string)o["CodAzi"] == c.Me.CodAzi && (string)o["CodInc"] == codInc) : 0;
        });

        Api.Add("EliminaOrdine", c =>
        {
            var codInc = c.Str("codInc") ?? c.Me.CodInc;
            var order = MayRead(c, codInc)
                ? c.S.Ordini.FirstOrDefault(o => (string)o["CodAzi"] == (c.Str("codAzi") ?? c.Me.CodAzi) && (string)o["CodInc"] == codInc && (string)o["CodWeek"] == c.Str("codWeek"))
                : null;
            if (order == null)
                return new Dictionary<bool, string> { [false] = "Ordine non trovato" };
            if ((string)order["OrderState"] is "C" or "D")
                return new Dictionary<bool, string> { [false] = "Ordine già confermato, non si può eliminare" };
            if (c.Bool("onlyOrder"))
            {
                order["Sales"] = 0m;
                order["OrderState"] = "A";
                return new Dictionary<bool, string> { [true] = "Ordine eliminato" };
            }
            c.S.Ordini.Remove(order);
            return new Dictionary<bool, string> { [true] = "Ordine e programma eliminati" };
        });

        // ---- customers ----
        Api.Add("GetCustomerPurchasedItems", c =>
        {
            var id = c.Guid("idCustomer");
            var items = c.S.Acquisti.Where(a => Api.G(a["ClienteId"]) == id && (string)a["CodInc"] == c.Me.CodInc).ToList();
            var parties = items.GroupBy(a => Api.G(a["PartyID"])).OrderByDescending(g => Api.D(g.First()["PartyDate"]))
                .Skip(c.Int("skip") ?? 0).Take(c.Int("take") ?? 3);
            return parties.SelectMany(g => g).Select(a => new
            {
                ID = $"{a["PartyID"]}-{a["ItemCode"]}",
                PartyID = Api.G(a["PartyID"]), PdcName = (string)a["PdcName"], PartyDate = Api.D(a["PartyDate"]),
                ItemCode = (string)a["ItemCode"], ItemName = (string)a["ItemName"], Qty = (int)a["Qty"], PriceList = (string)a["PriceList"]
            }).ToList();
        });

        Api.Add("GetCustomerPurchasedPartiesCountAsync", c =>
        {
            var id = c.Guid("idCustomer");
            return c.S.Acquisti.Where(a => Api.G(a["ClienteId"]) == id && (string)a["CodInc"] == c.Me.CodInc).Select(a => Api.G(a["PartyID"])).Distinct().Count();
        });

        Api.Add("EliminaPropostaOrdine", c =>
        {
            Guid? cliente = c.Guid("idPartecipante"), party = c.Guid("idParty");
            var row = SyncRoutes.Visible(c.S, c.Me, "PARTY_PARTECIPANTI").Select(r => r.Data)
                .FirstOrDefault(r => Api.G(r["PartyId"]) == party && Api.G(r["ClienteId"]) == cliente);
            if (row == null)
                return false;
            row["TotalOrder"] = 0;
            row["DateUpdated"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            c.S.PutSyncRow("PARTY_PARTECIPANTI", row);
            return true;
        });

        Api.Add("GetProdottiTavoletta", c => c.S.Prodotti);

        // searchParams is a list of {Key, Value}: Latitude, Longitude, DistanceFilter (km), LimitResults, RecentFilterMonths,
        // CodArt, CodFamiglia ("0" = none), TagList (comma separated or array), Ordinamento (an OrdinamentoEnum name, "0" = none).
        Api.Add("AdvancedSearchClienti", c =>
        {
            var p = new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
            foreach (var kv in (c["searchParams"] as JArray ?? new JArray()).OfType<JObject>())
                if ((string)kv["Key"] != null && kv["Value"] != null && kv["Value"].Type != JTokenType.Null)
                    p[(string)kv["Key"]] = kv["Value"];
            double? Num(params string[] keys) => keys.Where(p.ContainsKey).Select(k => double.TryParse(p[k].ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : (double?)null).FirstOrDefault(d => d != null);
            string Text(string key) => p.TryGetValue(key, out var v) && v.ToString() != "0" ? v.ToString() : null;

            double? lat = Num("Latitude", "Lat", "Latitudine"), lng = Num("Longitude", "Lng", "Longitudine"), distance = Num("DistanceFilter");
            int limit = (int)(Num("LimitResults") ?? 50);
            var months = Num("RecentFilterMonths");
            if (distance < 0) distance = null; if (months < 0) months = null; if (limit < 0) limit = int.MaxValue; // -1 = no limit (AdvancedSearchViewModel)
            var tags = p.TryGetValue("TagList", out var tl) ? (tl is JArray a ? a.Select(t => t.ToString()) : tl.ToString().Split(',')).Select(t => t.Trim()).Where(t => t != "").ToList() : new List<string>();
            string prodotto = Text("CodArt"), famiglia = Text("CodFamiglia");
            var codiciFamiglia = c.S.Prodotti.Where(x => (string)x["CodFamiglia"] == famiglia).Select(x => (string)x["CodArt"]).ToList();

            var acquisti = c.S.Acquisti.Where(x => (string)x["CodInc"] == c.Me.CodInc).ToList();
            var partecipazioni = SyncRoutes.Visible(c.S, c.Me, "PARTY_PARTECIPANTI").Select(r => r.Data).ToList();
            var parties = SyncRoutes.Visible(c.S, c.Me, "PARTY").Select(r => r.Data).ToList();
            var clientTags = SyncRoutes.Visible(c.S, c.Me, "CLIENTI_TAG").Select(r => r.Data).Where(r => r["Deleted"] == null || r["Deleted"].Type == JTokenType.Null).ToList();

            var result = Clienti(c).Select(cl =>
            {
                var id = Api.G(cl["Id"]);
                var mine = partecipazioni.Where(x => Api.G(x["ClienteId"]) == id).ToList();
                var lastContact = mine.Select(x => Api.D(parties.FirstOrDefault(pt => Api.G(pt["Id"]) == Api.G(x["PartyId"]))?["DataOraInizio"])).Max();
                double? km = lat.HasValue && lng.HasValue && cl["Lat"]?.Type is JTokenType.Float or JTokenType.Integer && cl["Lng"]?.Type is JTokenType.Float or JTokenType.Integer
                    ? Store.Km(lat.Value, lng.Value, (double)cl["Lat"], (double)cl["Lng"]) : null;
                return new
                {
                    Row = cl,
                    Model = new
                    {
                        IdCliente = id.Value, Nome = (string)cl["Nome"], Cognome = (string)cl["Cognome"], Comune = (string)cl["Localita"], Provincia = (string)cl["Provincia"],
                        Email = (string)cl["Email"], Telefono = (string)cl["Telefono"], Cellulare = (string)cl["Cellulare"],
                        Fatturato = mine.Sum(x => (decimal?)x["TotalOrder"] ?? 0).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture),
                        DataUltimoContatto = lastContact, Distanza = km,
                        IsPDC = parties.Any(pt => Api.G(pt["ClientiId"]) == id) || !string.IsNullOrEmpty((string)cl["COD_PDC_SAP"])
                    }
                };
            }).Where(x =>
                (distance == null || x.Model.Distanza == null || x.Model.Distanza <= distance)
                && (months == null || x.Model.DataUltimoContatto >= DateTime.Today.AddMonths(-(int)months))
                && (prodotto == null || acquisti.Any(a => Api.G(a["ClienteId"]) == x.Model.IdCliente && (string)a["ItemCode"] == prodotto))
                && (famiglia == null || acquisti.Any(a => Api.G(a["ClienteId"]) == x.Model.IdCliente && codiciFamiglia.Contains((string)a["ItemCode"])))
                && (tags.Count == 0 || clientTags.Any(t => Api.G(t["ClienteId"]) == x.Model.IdCliente && tags.Contains((string)t["Tag"], StringComparer.OrdinalIgnoreCase))))
                .Select(x => x.Model);

            result = (Text("Ordinamento") ?? (lat.HasValue ? "Altitudemin" : "Ragionesociale")) switch
            {
                "Altitudemin" => result.OrderBy(m => m.Distanza ?? double.MaxValue),
                "Fatturato" => result.OrderByDescending(m => decimal.Parse(m.Fatturato, System.Globalization.CultureInfo.InvariantCulture)),
                "Ultimocontatto" => result.OrderByDescending(m => m.DataUltimoContatto),
                "NomeCognome" => result.OrderBy(m => m.Nome).ThenBy(m => m.Cognome),
                _ => result.OrderBy(m => m.Cognome).ThenBy(m => m.Nome)
            };
            return result.Take(limit).ToList();
        });

        // ---- appointments: the same rows as the APPUNTAMENTI sync table ----
        Handler save = c =>
        {
            var r = SyncRoutes.Upsert(c.S, c.Me, "APPUNTAMENTI", c.Obj("appointment"));
            return r.RowState == SyncRoutes.Ok;
        };
        Api.Add("CreateAppointment", save);
        Api.Add("UpdateAppointment", save);

        Api.Add("DeleteAppointment", c =>
        {
            var id = c.Guid("appointmentID");
            var row = SyncRoutes.Visible(c.S, c.Me, "APPUNTAMENTI").FirstOrDefault(r => Api.G(r.Data["Id"]) == id)?.Data;
            if (row == null)
                return false;
            var now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
            if (row["Deleted"] == null || row["Deleted"].Type == JTokenType.Null)
                row["Deleted"] = now;
            row["DateUpdated"] = now;
            c.S.PutSyncRow("APPUNTAMENTI", row);
            return true;
        });
    }
}
