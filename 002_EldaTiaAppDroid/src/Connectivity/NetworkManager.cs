/*
 * Tests whether a host and port can be reached within a time limit. Name resolution runs on its
 * own thread and races a timer, and whichever finishes first settles the result. If an address
 * comes back, a TCP connect is tried with the same limit. A timeout, a failed lookup or connect,
 * or any exception yields false instead of an error.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using EldaTia.App.Core.Network;
using Java.Net;

namespace EldaTia.App.Droid.Src.Connectivity
{
    public class NetworkManager : NetworkManagerAbstract
    {
        public NetworkManager()
        {
            // The default target is the server the ELDATIA_SERVER setting names, reached with TCP.
            var server = new Uri(EldaTia.App.Core.Config.StaticConf.SyncServiceNames.ServerAPI);
            // Uri.Port falls back to the scheme default when the URI has none, for example 443 for
            // https.
            DefaultRemoteReachable = server.Host;
            DefaultRemoteReachablePort = server.Port;
        }

        protected async override Task<bool> SendRemoteConnectionAsync(string host, int port, int msTimeout)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    // Creating an InetSocketAddress from a host name does a blocking DNS lookup.
                    // The timer completes the source with null if the lookup is still running
                    // after msTimeout, and the caller reads that null as unreachable.
                    var tcs = new TaskCompletionSource<InetSocketAddress>();
                    new Thread(new ThreadStart(() =>
                    {
                        var inetSokcketAddress = new InetSocketAddress(host, port);
                        if (!tcs.Task.IsCompleted) { tcs.TrySetResult(inetSokcketAddress); }
                    })).Start();

                    var worker = Task.Run(async () =>
                    {
                        await Task.Delay(msTimeout);
                        if (!tcs.Task.IsCompleted) { tcs.TrySetResult(null); }
                    });

                    InetSocketAddress address = await tcs.Task;
                    if (address == null)
                        return false;

                    // The connect gets its own msTimeout, so a slow lookup followed by a slow
                    // connect can take almost twice the limit before false is returned.
                    using (var sock = new Java.Net.Socket())
                    {
                        await sock.ConnectAsync(address, msTimeout);
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }
    }
}
