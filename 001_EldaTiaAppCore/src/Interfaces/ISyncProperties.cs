namespace EldaTia.App.Core.Interfaces
{
    /// <summary>
    /// Connection and session values used by the sync engine.
    /// </summary>
    public interface ISyncProperties
    {
        string HTTPPath { get; set; }
        string HTTPUser { get; set; }
        string HTTPPassword { get; set; }
        DateTime DateLastSync { get; set; }
        string AccessToken { get; set; }
        string DeviceIDServer { get; set; }
        string UserCredential { get; set; }
        string CreatedBy { get; set; }
        /// <summary>
        /// Session length in milliseconds after login (the server's expires_in seconds times 1000).
        /// </summary>
        int LoginTimeExpiredInMilliseconds { get; set; }
    }
}
