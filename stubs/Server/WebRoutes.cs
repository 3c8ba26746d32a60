// Stand-in for the company backend: analytics sink, Files?id=, product images and the small web pages under /web/.
using System.Net;
using System.Text;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

public static class WebRoutes
{
    static string H(object o) => WebUtility.HtmlEncode(o?.ToString() ?? "");

    static IResult Page(string title, string body) => Results.Content(
        $"<!DOCTYPE html><html lang=\"it\"><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{H(title)}</title></head>" +
        $"<body><h1>{H(title)}</h1>{body}</body></html>", "text/html; charset=utf-8", Encoding.UTF8);

    public static void Map(WebApplication app)
    {
        // Analytics sink: the tracker posts its model as JSON with the X-JUST-ANALYTICS header and wants 200.
        app.MapPost("/analytics", async (HttpContext ctx, Store s) =>
        {
            if (string.IsNullOrEmpty(ctx.Request.Headers["X-JUST-ANALYTICS"]))
                return Api.Fail("Header X-JUST-ANALYTICS mancante", 401);
            using var reader = new StreamReader(ctx.Request.Body);
            JObject entry;
            try { entry = JsonConvert.DeserializeObject<JToken>(await reader.ReadToEndAsync(), Api.ReadSettings) as JObject; }
            catch (JsonException e) { return Api.Fail(e.Message, 400); }
            if (entry == null || string.IsNullOrEmpty((string)entry["Application"]))
                return Api.Fail("Campo Application mancante", 400);
            entry["ApplicationID"] = ctx.Request.Headers["X-JUST-ANALYTICS"].ToString();
            lock (s.Gate)
                s.Analytics.Add(entry);
            return Results.Ok();
        });

        foreach (var area in new[] { "app", "api" })
            app.MapGet($"/{area}/Files", (HttpContext ctx, Store s, string id) =>
            {
                lock (s.Gate)
                {
                    if (s.FindSession(Api.Bearer(ctx)) == null)
                        return Api.Denied();
                    var doc = s.Documenti.FirstOrDefault(d => (string)d["ID"] == id && !(bool)d["Directory"]);
                    if (doc == null)
                        return Api.Fail("File non trovato", 404);
                    return Results.File((byte[])doc["Bytes"], (string)doc["ContentType"], (string)doc["Titolo"]);
                }
            });

        app.MapGet("/web/images/{name}", (string name) => Results.File(Store.Png, "image/png"));

        // Survey question page: the participant answers here (u = her code, added by the hub).
        app.MapGet("/web/survey/question", (Store s, string id, string u) =>
        {
            lock (s.Gate)
            {
                var parts = (id ?? "").Split('/');
                var survey = s.Surveys.FirstOrDefault(x => (string)x["ID"] == parts[0]);
                var q = survey?["Questions"].OfType<JObject>().FirstOrDefault(x => parts.Length > 1 && x["Prog"].ToString() == parts[1]);
                if (q == null)
                    return Page("Domanda non trovata", "");
                return Page((string)survey["Title"],
                    $"<p>{H(q["Title"])}</p><form method=\"post\" action=\"/web/survey/answer\"><input type=\"hidden\" name=\"id\" value=\"{H(id)}\">" +
                    $"<input type=\"hidden\" name=\"u\" value=\"{H(u)}\"><input name=\"answer\" required> <button type=\"submit\">Invia</button></form>");
            }
        });

        app.MapPost("/web/survey/answer", async (HttpContext ctx, Store s, IHubContext<SurveyHub> hub) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            string id = form["id"], answer = form["answer"], codInc = form["u"];
            Agent a;
            bool ok;
            lock (s.Gate)
            {
                a = s.Agents.FirstOrDefault(x => x.CodInc == codInc);
                ok = a != null && SurveyHub.Record(s, a, id, answer);
            }
            if (!ok)
                return Page("Risposta non registrata", "<p>La domanda non è più in corso.</p>");
            await SurveyHub.NotifyAdmins(hub.Clients, s, a, id, answer);
            return Page("Grazie", "<p>La tua risposta è stata registrata.</p>");
        });

        app.MapGet("/web/survey/wait", () => Page("Sondaggio", "<p>In attesa della prossima domanda…</p>"));
        app.MapGet("/web/survey/stopped", () => Page("Sondaggio", "<p>La domanda è stata chiusa.</p>"));

        // Calendar: the app opens it with the Bearer token; it lists the agent's appointments.
        app.MapGet("/web/calendar", (HttpContext ctx, Store s) =>
        {
            lock (s.Gate)
            {
                var me = s.FindSession(Api.Bearer(ctx))?.Agent;
                if (me == null)
                    return Page("Calendario", "<p>Accesso richiesto.</p>");
                var rows = SyncRoutes.Visible(s, me, "APPUNTAMENTI").Select(r => r.Data)
                    .Where(r => r["Deleted"] == null || r["Deleted"].Type == JTokenType.Null)
                    .OrderBy(r => Api.D(r["DataOraInizio"]))
                    .Select(r => $"<li>{H(Api.D(r["DataOraInizio"])?.ToString("dd/MM/yyyy HH:mm"))} – {H(r["Titolo"])} ({H(r["Luogo"])})</li>");
                return Page("Calendario di " + me.Nome.Replace("  ", " "), "<ul>" + string.Concat(rows) + "</ul>");
            }
        });

        app.MapGet("/web/infoproducts", (Store s) =>
        {
            lock (s.Gate)
                return Page("Info prodotti", "<ul>" + string.Concat(s.Prodotti.Select(p => $"<li>{H(p["CodArt"])} – {H(p["DescArt"])} ({H(p["DescrFamiglia"])})</li>")) + "</ul>");
        });

        app.MapGet("/web/help", () => Page("Guida", "<p>Guida all'uso dell'app EldaTia: accedi, sincronizza, gestisci clienti, party ed eventi.</p>"));

        // The single-page views (#/statistics, #/week-closing, #/order-proposal, #/confirm-orders, #/confirm-tratte, ...)
        // all load /web/; the fragment is read by the page itself.
        app.MapGet("/web/{**path}", (string path) => Page("EldaTia",
            "<p id=\"view\"></p><script>document.getElementById('view').textContent = 'Vista: ' + (location.hash || '#/') + (window.AppHandler && AppHandler.AppData ? ' – ' + AppHandler.AppData : '');</script>"));
    }
}
