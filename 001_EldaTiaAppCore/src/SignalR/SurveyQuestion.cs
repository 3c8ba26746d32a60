namespace EldaTia.App.Core.SignalR
{
    /// <summary>
    /// Domanda aperta inviata dall'hub con "LoadQuestion": la pagina della domanda si apre in Url.
    /// </summary>
    public class SurveyQuestion
    {
        public string Url { get; set; }
    }
}
