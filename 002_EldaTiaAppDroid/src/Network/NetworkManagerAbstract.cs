using System;
using System.Threading.Tasks;
using EldaTia.App.Core.Interfaces;
using Microsoft.Maui.Networking;

namespace EldaTia.App.Core.Network
{
    /// <summary>
    /// Connectivity watcher over the device's network state. Reachability is checked by a
    /// connection the platform subclass makes in SendRemoteConnectionAsync.
    /// </summary>
    public abstract class NetworkManagerAbstract : INetworkManager
    {
        private bool listening;

        public string DefaultRemoteReachable { get; set; }
        public int DefaultRemoteReachablePort { get; set; }

        /// <summary>
        /// Raised with the device's event arguments whenever its network access changes, while
        /// listening.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> OnNetworkAccessChanged;

        /// <summary>
        /// True when a connection to host:port is made within msTimeout milliseconds.
        /// </summary>
        protected abstract Task<bool> SendRemoteConnectionAsync(string host, int port, int msTimeout);

        public Task<bool> IsRemoteReachableAsync(string host, int port = 80, int msTimeout = 5000)
        {
            return SendRemoteConnectionAsync(host, port, msTimeout);
        }

        /// <summary>
        /// The device must report internet access, and the default remote host must answer on its
        /// port; without internet access no connection is tried.
        /// </summary>
        public async Task<bool> IsInternetAvailableAsync()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                return false;

            return await IsRemoteReachableAsync(DefaultRemoteReachable, DefaultRemoteReachablePort);
        }

        /// <summary>
        /// Listening twice subscribes once.
        /// </summary>
        public void StartListening()
        {
            if (listening)
                return;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            listening = true;
        }

        public void StopListening()
        {
            if (!listening)
                return;
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            listening = false;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            OnNetworkAccessChanged?.Invoke(this, e);
        }

        public void Dispose()
        {
            StopListening();
        }
    }
}
