using Microsoft.Maui.Networking;

namespace EldaTia.App.Core.Interfaces
{
    /// <summary>
    /// Watches connectivity changes and checks reachability of hosts; dispose to stop listening.
    /// </summary>
    public interface INetworkManager : IDisposable
    {
        /// <summary>
        /// Host and port used when no explicit host is given to the reachability check.
        /// </summary>
        string DefaultRemoteReachable { get; set; }
        int DefaultRemoteReachablePort { get; set; }

        event EventHandler<ConnectivityChangedEventArgs> OnNetworkAccessChanged;

        /// <summary>
        /// Controlla se un host è raggiungibile
        /// </summary>
        /// <param name="host">Host da controllare; può essere dominio o indirizzo ip</param>
        Task<bool> IsRemoteReachableAsync(string host, int port = 80, int msTimeout = 5000);
        /// <summary>
        /// Connectivity alone is not enough; a remote host is also checked.
        /// </summary>
        Task<bool> IsInternetAvailableAsync();

        void StartListening();
        void StopListening();
    }
}
