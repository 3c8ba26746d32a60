// Stand-in for the company backend: the SignalR survey hub at /hubs/survey (questions to participants, answers to admins).
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json.Linq;

namespace EldaTia.Server;

/// <summary>The device information that SurveyClient registers with.</summary>
public class SurveyClientInfo
{
    public string AppVersion { get; set; }
    public string DeviceID { get; set; }
    public string DeviceIdiom { get; set; }
    public string DeviceManufacturer { get; set; }
    public string DeviceModel { get; set; }
    public string DevidePlatform { get; set; }
    public string DeviceVersion { get; set; }
    public string UserName { get; set; }
}

/// <summary>What LoadQuestion carries; Id ("surveyId/prog") is the questionId of SendResponse.</summary>
public record SurveyQuestionDto(string Id, string SurveyId, int Prog, string Title, string Url);

public class SurveyHub : Hub
{
    readonly Store s;
    public SurveyHub(Store s) { this.s = s; }

    public static string ParticipantsGroup(string codAzi) => "survey-participants-" + codAzi;
    public static string AdminsGroup(string codAzi) => "survey-admins-" + codAzi;

    string BaseUrl
    {
        get { var r = Context.GetHttpContext()!.Request; return $"{r.Scheme}://{r.Host}/"; }
    }

    Agent Caller()
    {
        lock (s.Gate)
            return s.SurveyConnections.TryGetValue(Context.ConnectionId, out var x) ? x.Agent : throw new HubException("Connessione non registrata");
    }

    /// <summary>The running question of the company, if any.</summary>
    public static (JObject Survey, JObject Question) Running(Store s, string codAzi) =>
        s.Surveys.Where(x => (string)x["COD_AZI"] == codAzi)
            .SelectMany(x => x["Questions"].OfType<JObject>().Select(q => (x, q)))
            .FirstOrDefault(t => t.q["DateStarted"]?.Type is JTokenType.Date or JTokenType.String && (t.q["DateEnded"] == null || t.q["DateEnded"].Type == JTokenType.Null));

    /// <summary>Keeps one answer per agent and question; false when the question is not running.</summary>
    public static bool Record(Store s, Agent a, string questionId, string answer)
    {
        var (survey, q) = Running(s, a.CodAzi);
        if (survey == null || $"{survey["ID"]}/{q["Prog"]}" != questionId)
            return false;
        s.Risposte.RemoveAll(r => (string)r["SurveyId"] == (string)survey["ID"] && (int)r["Prog"] == (int)q["Prog"] && (string)r["CodInc"] == a.CodInc);
        s.Risposte.Add(new JObject { ["SurveyId"] = survey["ID"], ["Prog"] = q["Prog"], ["CodInc"] = a.CodInc, ["Answer"] = answer, ["Date"] = DateTime.Now });
        return true;
    }

    public async Task Register(SurveyClientInfo info)
    {
        Agent a;
        lock (s.Gate)
        {
            var http = Context.GetHttpContext();
            var token = Api.Bearer(http) ?? http?.Request.Query["access_token"].ToString();
            a = s.FindSession(token)?.Agent;
            if (a == null)
            {
                // Without a token the user must have a live session on the server.
                var byName = s.AgentByUser(info?.UserName);
                a = byName != null && s.Sessions.Values.Any(x => x.Agent == byName && x.Expires > DateTime.UtcNow) ? byName : null;
            }
            if (a == null)
                throw new HubException("Utente non riconosciuto");
            s.SurveyConnections[Context.ConnectionId] = (a, false);
        }
        if (a.Has("SURVEY_ADMIN"))
            await Groups.AddToGroupAsync(Context.ConnectionId, AdminsGroup(a.CodAzi));
    }

    /// <summary>A participant asks for the running question: LoadQuestion, or NoQuestion with the waiting page.</summary>
    public async Task CheckSurvey()
    {
        var a = Caller();
        SurveyQuestionDto question = null;
        lock (s.Gate)
        {
            s.SurveyConnections[Context.ConnectionId] = (a, true);
            var (survey, q) = Running(s, a.CodAzi);
            if (survey != null)
                question = Personal(CrmRoutes.Question(BaseUrl, survey, q), a);
        }
        await Groups.AddToGroupAsync(Context.ConnectionId, ParticipantsGroup(a.CodAzi));
        if (question != null)
            await Clients.Caller.SendAsync("LoadQuestion", question);
        else
            await Clients.Caller.SendAsync("NoQuestion", BaseUrl + "web/survey/wait");
    }

    public async Task SendResponse(string questionId, string answer)
    {
        var a = Caller();
        bool ok;
        lock (s.Gate)
            ok = Record(s, a, questionId, answer);
        if (!ok)
            throw new HubException("La domanda non è in corso");
        await NotifyAdmins(Clients, s, a, questionId, answer);
    }

    /// <summary>Tells the company's survey admins that an answer arrived: ReceiveResponse(surveyId, prog, codAzi, codInc, destinations),
    /// the shape SurveyAdminQuestionActivity reads; destinations counts the company's connected participants.</summary>
    public static Task NotifyAdmins(IHubClients<IClientProxy> clients, Store s, Agent a, string questionId, string answer)
    {
        var parts = questionId.Split('/');
        int destinations;
        lock (s.Gate)
            destinations = s.SurveyConnections.Values.Count(c => c.Participant && c.Agent.CodAzi == a.CodAzi);
        return clients.Group(AdminsGroup(a.CodAzi)).SendAsync("ReceiveResponse", Guid.Parse(parts[0]), int.Parse(parts[1]), a.CodAzi, a.CodInc, destinations);
    }

    public override Task OnDisconnectedAsync(Exception exception)
    {
        lock (s.Gate)
            s.SurveyConnections.Remove(Context.ConnectionId);
        return base.OnDisconnectedAsync(exception);
    }

    /// <summary>The question page URL carries the participant code, so the page can record her answer.</summary>
    public static SurveyQuestionDto Personal(SurveyQuestionDto q, Agent a) => q with { Url = q.Url + "&u=" + a.CodInc };
}
