// Stand-in for the company backend: notifications, leads (individuazioni) and their notes, my documents, surveys, meetings.
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

public static class CrmRoutes
{
    static bool Null(JToken t) => t == null || t.Type == JTokenType.Null;

    // ---- leads ----

    /// <summary>Leads assigned to the agent; unassigned ones are seen by organisers (level 50 or less).</summary>
    public static IEnumerable<JObject> Individuazioni(Call c) =>
        c.S.Individuazioni.Where(i => (string)i["COD_AZI"] == c.Me.CodAzi
            && ((string)i["AssignedCodeAG"] == c.Me.CodInc || (Null(i["AssignedCodeAG"]) && int.TryParse(c.Me.Livello, out var l) && l <= 50)));

    /// <summary>Still to manage: no outcome yet, "A" (da gestire) or "S" (in attesa).</summary>
    public static IEnumerable<JObject> ToManage(Call c) => Individuazioni(c).Where(i => (string)i["Esito"] is null or "A" or "S");

    static JObject Individuazione(Call c, string id) => Individuazioni(c).FirstOrDefault(i => (string)i["ID"] == id);

    // ---- surveys ----

    public static string QuestionUrl(string baseUrl, JObject survey, JToken q) => $"{baseUrl}web/survey/question?id={survey["ID"]}/{q["Prog"]}";

    public static SurveyQuestionDto Question(string baseUrl, JObject survey, JToken q) =>
        new($"{survey["ID"]}/{q["Prog"]}", (string)survey["ID"], (int)q["Prog"], (string)q["Title"], QuestionUrl(baseUrl, survey, q));

    public static int Destinations(Store s, string codAzi) =>
        s.SurveyConnections.Values.Where(x => x.Participant && x.Agent.CodAzi == codAzi).Select(x => x.Agent.CodInc).Distinct().Count();

    static JObject SurveyView(Call c, JObject survey)
    {
        var o = (JObject)survey.DeepClone();
        o.Remove("COD_AZI");
        o["NrDestinations"] = Destinations(c.S, c.Me.CodAzi);
        foreach (var q in o["Questions"].OfType<JObject>())
        {
            q["Url"] = QuestionUrl(c.BaseUrl, survey, q);
            q["NrAnswers"] = c.S.Risposte.Count(r => (string)r["SurveyId"] == (string)survey["ID"] && (int)r["Prog"] == (int)q["Prog"]);
        }
        return o;
    }

    public static void Register()
    {
        // ---- notifications ----
        IEnumerable<JObject> Mine(Call c) => c.S.Notifiche.Where(n => (string)n["COD_INC"] == c.Me.CodInc && !(bool)n["DELETED"]);
        JObject Notifica(Call c) => Mine(c).FirstOrDefault(n => Api.G(n["notification_id"]) == c.Guid("notificationId"));

        Api.Add("GetUserCountNotificationToRead", c => Mine(c).Count(n => !(bool)n["already_read"]));

        Api.Add("GetUserNotifications", c => Mine(c).OrderByDescending(n => Api.D(n["notification_date"])).Select(n =>
        {
            var o = (JObject)n.DeepClone();
            o.Remove("COD_INC");
            o.Remove("DELETED");
            return o;
        }).ToList());

        Api.Add("SetUserNotificationState", c =>
        {
            var n = Notifica(c);
            if (n == null)
                return false;
            n["already_read"] = Null(c["alreadyRead"]) || c.Bool("alreadyRead");
            return true;
        });

        Api.Add("DeleteUserNotifications", c =>
        {
            var n = Notifica(c);
            if (n == null)
                return false;
            n["DELETED"] = true;
            return true;
        });

        // ---- leads ----
        Api.Add("GetCountIndividuazioniToManage", c => ToManage(c).Count());
        Api.Add("GetCountMaxLoad", c => Individuazioni(c).Count());

        Api.Add("GetIndividuazioni", c =>
        {
            var id = c.Str("indiID");
            var list = string.IsNullOrEmpty(id)
                ? Individuazioni(c).OrderByDescending(i => Api.D(i["CreatedDate"])).Skip(c.Int("skip") ?? 0).Take(c.Int("take") ?? int.MaxValue)
                : Individuazioni(c).Where(i => (string)i["ID"] == id);
            return list.Select(i =>
            {
                var o = (JObject)i.DeepClone();
                o.Remove("COD_AZI");
                o["Notes"] = new JArray(c.S.NoteIndividuazioni.Where(n => (string)n["IndividuazioneID"] == (string)i["ID"]));
                o["Distances"] = new JArray();
                return o;
            }).ToList();
        });

        Api.Add("GetIndividuazioniAG", c =>
        {
            var indi = Individuazione(c, c.Str("individuazioneID")) ?? throw new ApiError("Individuazione non trovata", 404);
            double lat = (double)indi["Latitude"], lng = (double)indi["Longitude"];
            var list = c.S.Agents.Where(a => a.CodAzi == c.Me.CodAzi)
                .Select(a => (Agent: a, Km: Store.Km(lat, lng, a.Lat, a.Lng))).OrderBy(x => x.Km).ToList();
            return list.Select((x, n) => new
            {
                ID = x.Agent.CodInc,
                CodeAG = x.Agent.CodInc,
                NameAG = x.Agent.Nome,
                Latitude = (float)x.Agent.Lat,
                Longitude = (float)x.Agent.Lng,
                InfoDistance = x.Km.ToString("0.0", System.Globalization.CultureInfo.GetCultureInfo("it-IT")) + " km",
                CountryAG = x.Agent.Localita,
                IndividuazioneID = (string)indi["ID"],
                AssignedInLast90Days = c.S.Individuazioni.Count(i => (string)i["AssignedCodeAG"] == x.Agent.CodInc && Api.D(i["AssignedDateAG"]) >= DateTime.Today.AddDays(-90)),
                isFirst = n == 0,
                isLast = n == list.Count - 1,
                Cellular = x.Agent.Cellulare,
                UrlPhoto = c.BaseUrl + "web/images/" + x.Agent.CodInc + ".png",
                isSelected = (string)indi["AssignedCodeAG"] == x.Agent.CodInc
            }).ToList();
        });

        Api.Add("GetIndividuazioniNotes", c =>
        {
            var indi = Individuazione(c, c.Str("individuazioneID"));
            return indi == null ? new List<JObject>()
                : c.S.NoteIndividuazioni.Where(n => (string)n["IndividuazioneID"] == (string)indi["ID"]).OrderByDescending(n => Api.D(n["CreatedDate"])).ToList();
        });

        Api.Add("PostIndividuazioniNota", c =>
        {
            var nota = c.Obj("nota");
            var id = (string)nota["ID"];
            if (string.IsNullOrEmpty(id) || Individuazione(c, (string)nota["IndividuazioneID"]) == null || c.S.NoteIndividuazioni.Any(n => (string)n["ID"] == id))
                return false;
            if (Null(nota["CreatedDate"]))
                nota["CreatedDate"] = DateTime.Now;
            c.S.NoteIndividuazioni.Add(nota);
            return true;
        });

        Api.Add("PutIndividuazioniNota", c =>
        {
            var old = c.S.NoteIndividuazioni.FirstOrDefault(n => (string)n["ID"] == c.Str("notaID"));
            if (old == null || Individuazione(c, (string)old["IndividuazioneID"]) == null)
                return false;
            var nota = c.Obj("nota");
            nota["ID"] = old["ID"];
            nota["IndividuazioneID"] = old["IndividuazioneID"];
            c.S.NoteIndividuazioni[c.S.NoteIndividuazioni.IndexOf(old)] = nota;
            return true;
        });

        Api.Add("DeleteIndividuazioniNota", c =>
        {
            var old = c.S.NoteIndividuazioni.FirstOrDefault(n => (string)n["ID"] == c.Str("notaID"));
            return old != null && Individuazione(c, (string)old["IndividuazioneID"]) != null && c.S.NoteIndividuazioni.Remove(old);
        });

        Api.Add("PutIndividuazioni", c =>
        {
            var old = Individuazione(c, c.Str("indiID"));
            if (old == null)
                return false;
            var indi = c.Obj("indi");
            indi["ID"] = old["ID"];
            indi["COD_AZI"] = old["COD_AZI"];
            indi.Remove("Notes");
            indi.Remove("Distances");
            if (!Null(indi["AssignedCodeAG"]) && (string)indi["AssignedCodeAG"] != (string)old["AssignedCodeAG"])
                indi["AssignedNameAG"] = c.S.AgentByCode(c.Me.CodAzi, (string)indi["AssignedCodeAG"])?.Nome;
            c.S.Individuazioni[c.S.Individuazioni.IndexOf(old)] = indi;
            return true;
        });

        // ---- my documents ----
        Api.Add("GetFilesDirectoriesMieiDocumenti", c =>
        {
            var folder = c.Str("cartellaID");
            if (!string.IsNullOrEmpty(folder) && !c.S.Documenti.Any(d => (string)d["ID"] == folder && (bool)d["Directory"]))
                throw new ApiError("Cartella non trovata", 404);
            return c.S.Documenti.Where(d => (string)d["PARENT"] == (string.IsNullOrEmpty(folder) ? null : folder))
                .OrderByDescending(d => (bool)d["Directory"]).ThenBy(d => (string)d["Titolo"])
                .Select(d => new
                {
                    ID = (string)d["ID"], Titolo = (string)d["Titolo"], SottoTitolo = (string)d["SottoTitolo"], Path = (string)d["Path"],
                    Directory = (bool)d["Directory"], ImgCopertina = (byte[])null, UrlCopertina = (string)null,
                    DataCreazione = Api.D(d["DataCreazione"]), UltimaModifica = Api.D(d["UltimaModifica"]),
                    Dimensione = (bool)d["Directory"] ? (double?)null : ((byte[])d["Bytes"]).Length,
                    NumeroFiles = (bool)d["Directory"] ? c.S.Documenti.Count(x => (string)x["PARENT"] == (string)d["ID"]) : (int?)null
                }).ToList();
        });

        Api.Add("DownloadFile", c => FileBytes(c.S, c.Str("id")) ?? throw new ApiError("File non trovato", 404));

        Api.Add("DownloadImageProfile", c =>
            c.S.AgentByCode(c.Str("codAzi") ?? c.Me.CodAzi, c.Str("codInc") ?? c.Me.CodInc) != null ? Store.Png : throw new ApiError("Incaricata non trovata", 404));

        Api.Add("PostDocumentiLog", c =>
        {
            c.S.LogDocumenti.Add(new JObject
            {
                ["CodInc"] = c.Me.CodInc, ["Date"] = DateTime.UtcNow, ["idFile"] = c.Str("idFile"), ["pathFile"] = c.Str("pathFile"),
                ["tipoOperazione"] = c.Str("tipoOperazione"), ["testoRicerca"] = c.Str("testoRicerca")
            });
            return true;
        });

        // ---- surveys ----
        Api.Add("GetSurveys", c =>
        {
            var admin = c.Bool("isAdmin") && c.Me.Has("SURVEY_ADMIN");
            return c.S.Surveys.Where(s => (string)s["COD_AZI"] == c.Me.CodAzi && Null(s["Deleted"])
                                          && (admin || (Api.D(s["FromDate"]) <= DateTime.Now && Api.D(s["ToDate"]) >= DateTime.Today)))
                .Select(s => SurveyView(c, s)).ToList();
        });

        Api.Add("PutSurvey", c =>
        {
            var old = c.S.Surveys.FirstOrDefault(s => (string)s["ID"] == c.Str("surveyID") && (string)s["COD_AZI"] == c.Me.CodAzi);
            if (old == null || !c.Me.Has("SURVEY_ADMIN"))
                return false;
            var survey = c.Obj("survey");
            foreach (var f in new[] { "Title", "FromDate", "ToDate", "Questions", "Linkers", "Deleted" })
                if (survey[f] != null) old[f] = survey[f];
            return true;
        });

        Api.Add("StartStopSurvey", c =>
        {
            var req = c.Obj("startRequest");
            var survey = c.S.Surveys.FirstOrDefault(s => Api.G(s["ID"]) == Api.G(req["SurveyId"]) && (string)s["COD_AZI"] == c.Me.CodAzi);
            var q = survey?["Questions"].OfType<JObject>().FirstOrDefault(x => (int)x["Prog"] == (int?)req["Prog"] && Null(x["Deleted"]));
            if (!c.Me.Has("SURVEY_ADMIN"))
                return new { DateStarted = (DateTime?)null, DateEnded = (DateTime?)null, ErrorMessage = "Operazione non consentita" };
            if (q == null)
                return new { DateStarted = (DateTime?)null, DateEnded = (DateTime?)null, ErrorMessage = "Domanda non trovata" };
            var participants = c.Hub.Clients.Group(SurveyHub.ParticipantsGroup(c.Me.CodAzi));
            if (c.Bool("isStart"))
            {
                foreach (var other in survey["Questions"].OfType<JObject>().Where(x => x != q && !Null(x["DateStarted"]) && Null(x["DateEnded"])))
                    other["DateEnded"] = DateTime.Now;
                q["DateStarted"] = DateTime.Now;
                q["DateEnded"] = null;
                var question = Question(c.BaseUrl, survey, q);
                foreach (var (conn, x) in c.S.SurveyConnections.Where(k => k.Value.Participant && k.Value.Agent.CodAzi == c.Me.CodAzi))
                    c.Hub.Clients.Client(conn).SendAsync("LoadQuestion", SurveyHub.Personal(question, x.Agent));
            }
            else
            {
                if (Null(q["DateStarted"]) || !Null(q["DateEnded"]))
                    return new { DateStarted = Api.D(q["DateStarted"]), DateEnded = Api.D(q["DateEnded"]), ErrorMessage = "La domanda non è in corso" };
                q["DateEnded"] = DateTime.Now;
                participants.SendAsync("StopQuestion", $"{c.BaseUrl}web/survey/stopped?id={survey["ID"]}/{q["Prog"]}");
            }
            return new { DateStarted = Api.D(q["DateStarted"]), DateEnded = Api.D(q["DateEnded"]), ErrorMessage = "" };
        });

        // ---- meetings ----
        Api.Add("GetMeeting", c =>
        {
            var id = c.Str("id");
            return c.S.Meetings.Where(m => (string)m["COD_AZI"] == c.Me.CodAzi && (string.IsNullOrEmpty(id) ? Null(m["Deleted"]) : (string)m["ID"] == id))
                .OrderBy(m => Api.D(m["Date"])).Select(m => { var o = (JObject)m.DeepClone(); o.Remove("COD_AZI"); return o; }).ToList();
        });

        Api.Add("PostMeeting", c =>
        {
            var m = c.Obj("meeting");
            if (string.IsNullOrEmpty((string)m["ID"]) || c.S.Meetings.Any(x => (string)x["ID"] == (string)m["ID"]))
                return false;
            m["COD_AZI"] = c.Me.CodAzi;
            if (string.IsNullOrEmpty((string)m["Supervisor"])) m["Supervisor"] = c.Me.Nome;
            if (string.IsNullOrEmpty((string)m["Status"])) m["Status"] = "N";
            c.S.Meetings.Add(m);
            return true;
        });

        Api.Add("PutMeeting", c =>
        {
            var old = c.S.Meetings.FirstOrDefault(x => (string)x["ID"] == c.Str("meetingId") && (string)x["COD_AZI"] == c.Me.CodAzi);
            if (old == null)
                return false;
            var m = c.Obj("meeting");
            m["ID"] = old["ID"];
            m["COD_AZI"] = old["COD_AZI"];
            c.S.Meetings[c.S.Meetings.IndexOf(old)] = m;
            return true;
        });
    }

    public static byte[] FileBytes(Store s, string id) =>
        (byte[])s.Documenti.FirstOrDefault(d => (string)d["ID"] == id && !(bool)d["Directory"])?["Bytes"];
}
