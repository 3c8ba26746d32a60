// Stand-in for the company backend: builds the replacement server and dispatches POST /{api|app|reclutamenti}/{Member}.
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

/// <summary>
/// Starts the replacement server. Tests: <c>var app = ServerHost.Build("http://127.0.0.1:0"); await app.StartAsync();</c>
/// then read the bound address from <c>app.Urls</c>, the data from <c>app.Services.GetRequiredService&lt;Store&gt;()</c>,
/// and stop it with <c>await app.StopAsync()</c>.
/// </summary>
public static class ServerHost
{
    public const string DefaultUrl = "http://localhost:5080";

    public static WebApplication Build(string url)
    {
        var uri = new Uri(url);
        if (!uri.IsLoopback)
            throw new ArgumentException("The replacement server listens on loopback only: " + url);

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ApplicationName = typeof(ServerHost).Assembly.GetName().Name });
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton<Store>();
        builder.Services.AddSignalR();

        var app = builder.Build();
        Api.MapMembers(app);
        SyncRoutes.Map(app);
        WebRoutes.Map(app);
        GeocodeRoutes.Map(app);
        app.MapHub<SurveyHub>("/hubs/survey");
        return app;
    }
}

/// <summary>An error answered as non-2xx with {"Message": ...}.</summary>
public class ApiError : Exception
{
    public int Status { get; }
    public ApiError(string message, int status = 400) : base(message) { Status = status; }
}

/// <summary>One call to an IWebApiHelper member: the caller, the JSON body (parameter names as keys), the uploaded file.</summary>
public class Call
{
    public Store S;
    public Session Session;
    public Agent Me => Session?.Agent;
    public JObject Body = new();
    public byte[] File;
    public HttpContext Http;
    public Microsoft.AspNetCore.SignalR.IHubContext<SurveyHub> Hub;

    public string BaseUrl => $"{Http.Request.Scheme}://{Http.Request.Host}/";
    public JToken this[string name] => Body.GetValue(name, StringComparison.OrdinalIgnoreCase);
    public string Str(string name) => this[name] is JValue v && v.Type != JTokenType.Null ? v.ToString(System.Globalization.CultureInfo.InvariantCulture) : null;
    public int? Int(string name) => int.TryParse(Str(name), out var i) ? i : null;
    public bool Bool(string name) => bool.TryParse(Str(name), out var b) && b;
    public decimal? Dec(string name) => decimal.TryParse(Str(name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : null;
    public Guid? Guid(string name) => System.Guid.TryParse(Str(name), out var g) ? g : null;
    public DateTime? Date(string name) => Api.ParseDate(Str(name));
    public JObject Obj(string name) => this[name] as JObject ?? throw new ApiError($"Parametro '{name}' mancante");
}

public delegate object Handler(Call c);

public static class Api
{
    static readonly Dictionary<string, (Handler Run, bool Anonymous)> Members = new(StringComparer.OrdinalIgnoreCase);

    public static void Add(string member, Handler run, bool anonymous = false) => Members[member] = (run, anonymous);

    public static readonly JsonSerializerSettings ReadSettings = new() { DateParseHandling = DateParseHandling.None };

    public static DateTime? ParseDate(string s) =>
        DateTime.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var d) ? d : null;

    /// <summary>A date from the JSON: a DateTime value, or a string as the app writes it ("yyyy-MM-dd HH:mm:ss").</summary>
    public static DateTime? D(JToken t) => t is JValue v && v.Value is DateTime d ? d : ParseDate(t?.Type == JTokenType.Null ? null : (string)t);

    public static Guid? G(JToken t) => Guid.TryParse(t?.Type == JTokenType.Null ? null : t?.ToString(), out var g) ? g : null;

    public static string Bearer(HttpContext ctx)
    {
        var h = ctx.Request.Headers.Authorization.ToString();
        return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h.Substring(7).Trim() : null;
    }

    public static IResult Json(object o, int status = 200) =>
        Results.Content(JsonConvert.SerializeObject(o), "application/json; charset=utf-8", Encoding.UTF8, status);

    public static IResult Fail(string message, int status) => Json(new { Message = message }, status);

    public static IResult Denied() => Fail("Authorization has been denied for this request.", 401);

    static void Register()
    {
        AccountRoutes.Register();
        EventRoutes.Register();
        SalesRoutes.Register();
        RecruitmentRoutes.Register();
        CrmRoutes.Register();
    }

    public static void MapMembers(WebApplication app)
    {
        lock (Members)
            if (Members.Count == 0) Register();

        app.MapPost("/{area:regex(^(api|app|reclutamenti)$)}/{member}", async (HttpContext ctx, string member, Store store, Microsoft.AspNetCore.SignalR.IHubContext<SurveyHub> hub) =>
        {
            if (!Members.TryGetValue(member, out var m))
                return Fail("Risorsa non trovata: " + member, 404);

            var call = new Call { S = store, Http = ctx, Hub = hub };
            try
            {
                await ReadBody(ctx, call);
            }
            catch (Exception ex) when (ex is JsonException || ex is InvalidDataException)
            {
                return Fail("Richiesta non valida: " + ex.Message, 400);
            }

            lock (store.Gate)
            {
                call.Session = store.FindSession(Bearer(ctx));
                if (call.Session == null && !m.Anonymous)
                    return Denied();
                try
                {
                    return m.Run(call) switch
                    {
                        IResult r => r,
                        byte[] bytes => Results.File(bytes, "application/octet-stream"),
                        var o => Json(o)
                    };
                }
                catch (ApiError e)
                {
                    return Fail(e.Message, e.Status);
                }
                catch (Exception e)
                {
                    return Fail(e.Message, 500);
                }
            }
        });
    }

    /// <summary>JSON object body, or form fields (url-encoded or multipart; the file travels as part "file").</summary>
    static async Task ReadBody(HttpContext ctx, Call call)
    {
        if (ctx.Request.HasFormContentType)
        {
            var form = await ctx.Request.ReadFormAsync();
            foreach (var f in form)
                call.Body[f.Key] = f.Value.ToString();
            var file = form.Files["file"] ?? form.Files.FirstOrDefault();
            if (file != null)
            {
                using var ms = new MemoryStream();
                await file.CopyToAsync(ms);
                call.File = ms.ToArray();
            }
            return;
        }
        using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text))
            return;
        var token = JsonConvert.DeserializeObject<JToken>(text, ReadSettings);
        call.Body = token as JObject ?? new JObject { ["value"] = token };
    }
}
