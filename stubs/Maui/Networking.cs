// Stands in for Microsoft.Maui (device APIs): Connectivity.
namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        private static NetworkAccess networkAccess = NetworkAccess.Internet;

        /// <summary>The phone's network; the host may switch it, which raises ConnectivityChanged.</summary>
        public static NetworkAccess NetworkAccess
        {
            get => networkAccess;
            // MAUI's NetworkAccess cannot be set, and this setter raises the event only when the
            // value differs.
            set
            {
                if (networkAccess == value) return;
                networkAccess = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }
}
