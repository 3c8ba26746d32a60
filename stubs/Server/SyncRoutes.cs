// Stand-in for the company backend: the generic sync protocol (POST sync/pull and sync/push) over the nine tables.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

public static class SyncRoutes
{
    public const int Ok = 0, ServerError = 1, Insert = 1, Update = 2, Delete = 3;

    /// <summary>Stores one row sent by a device; company and agent come from the token when the row lacks them.</summary>
    public static (int RowState, string Message, int Action) Upsert(Store s, Agent me, string key, JObject row)
    {
        if (Store.PullOnlyKeys.Contains(key))
            return (ServerError, "Tabella in sola lettura", Update);
        var id = Api.G(row["Id"]);
        if (id == null || id == Guid.Empty)
            return (ServerError, "Id non valido", Insert);
        s.Sync[key].TryGetValue(id.Value, out var old);
        if (old != null && (old.CodAzi != me.CodAzi || (!string.IsNullOrEmpty(old.CodInc) && old.CodInc != me.CodInc)))
            return (ServerError, "Riga di un'altra incaricata", Update);
        if (string.IsNullOrEmpty((string)row["CodAzi"])) row["CodAzi"] = me.CodAzi;
        if (string.IsNullOrEmpty((string)row["CodInc"])) row["CodInc"] = me.CodInc;
        if (row["CodAzi"].ToString() != me.CodAzi || row["CodInc"].ToString() != me.CodInc)
            return (ServerError, "Riga di un'altra incaricata", old == null ? Insert : Update);
        row.Remove("RowState");
        row.Remove("RowErrorState");
        s.PutSyncRow(key, row);
        var deleted = row["Deleted"] != null && row["Deleted"].Type != JTokenType.Null;
        return (Ok, "", deleted ? Delete : old == null ? Insert : Update);
    }

    /// <summary>Rows the agent may see: her own and the company's shared rows (lookups have no CodInc).</summary>
    public static IEnumerable<SyncRow> Visible(Store s, Agent me, string key) =>
        s.Sync[key].Values.Where(r => r.CodAzi == me.CodAzi && (string.IsNullOrEmpty(r.CodInc) || r.CodInc == me.CodInc));

    static async Task<JArray> ReadArray(HttpContext ctx)
    {
        using var reader = new StreamReader(ctx.Request.Body);
        var text = await reader.ReadToEndAsync();
        return JsonConvert.DeserializeObject<JToken>(text, Api.ReadSettings) as JArray ?? throw new JsonException("Atteso un array JSON");
    }

    public static void Map(WebApplication app)
    {
        foreach (var area in new[] { "app", "api" })
        {
            app.MapPost($"/{area}/sync/pull", async (HttpContext ctx, Store s) =>
            {
                JArray req;
                try { req = await ReadArray(ctx); }
                catch (JsonException e) { return Api.Fail(e.Message, 400); }
                lock (s.Gate)
                {
                    var me = s.FindSession(Api.Bearer(ctx))?.Agent;
                    if (me == null)
                        return Api.Denied();
                    var answer = new JArray();
                    foreach (var e in req.OfType<JObject>())
                    {
                        var key = ((string)e["Key"])?.ToUpperInvariant();
                        if (key == null || !s.Sync.ContainsKey(key))
                            return Api.Fail("Tabella sconosciuta: " + key, 400);
                        // LastPullRequest is the device's UTC clock, written without zone.
                        var since = Api.D(e["LastPullRequest"]);
                        var rows = Visible(s, me, key).Where(r => since == null || r.Changed >= since.Value).OrderBy(r => r.Changed).Select(r => r.Data);
                        answer.Add(new JObject { ["Key"] = key, ["Entities"] = new JArray(rows.Select(r => r.DeepClone())) });
                    }
                    return Api.Json(answer);
                }
            });

            app.MapPost($"/{area}/sync/push", async (HttpContext ctx, Store s) =>
            {
                JArray req;
                try { req = await ReadArray(ctx); }
                catch (JsonException e) { return Api.Fail(e.Message, 400); }
                lock (s.Gate)
                {
                    var me = s.FindSession(Api.Bearer(ctx))?.Agent;
                    if (me == null)
                        return Api.Denied();
                    var results = new List<object>();
                    foreach (var e in req.OfType<JObject>())
                    {
                        var key = ((string)e["Key"])?.ToUpperInvariant();
                        if (key == null || !s.Sync.ContainsKey(key))
                            return Api.Fail("Tabella sconosciuta: " + key, 400);
                        foreach (var row in (e["Entities"] as JArray ?? new JArray()).OfType<JObject>())
                        {
                            var r = Upsert(s, me, key, row);
                            results.Add(new { Key = key, Id = (Api.G(row["Id"]) ?? Guid.Empty).ToString(), RowErrorMessage = r.Message, RowState = r.RowState, RowServerAction = r.Action });
                        }
                    }
                    return Api.Json(new { Success = true, Entities = results, Ex = (object)null });
                }
            });
        }
    }
}
