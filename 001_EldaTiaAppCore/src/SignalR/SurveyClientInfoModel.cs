namespace EldaTia.App.Core.SignalR
{
    /// <summary>
    /// Dati del dispositivo e dell'utente inviati all'hub con "Register" subito dopo la connessione.
    /// </summary>
    public class SurveyClientInfoModel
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
}
