/*
 * Holds the proxy and portal server addresses of a pre-login reply, and each setter also writes
 * its value into the shared user preferences, so deserializing updates preferences.
 */
using Newtonsoft.Json;

namespace EldaTia.App.Core.DataModels
{
    public class PreLoginResponse
    {
        private string __proxy_server;
        private string __portal_server;
        public string PROXY
        {
            get => __proxy_server;
            set
            {
                __proxy_server = value;
                AppManager.Instance.JustUserPreferences.ProxyServer = value;
                // The proxy value fills the portal preference only while it is empty, but the
                // PORTAL setter always overwrites it.
                if (string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.PortalServer))
                    AppManager.Instance.JustUserPreferences.PortalServer = value;
            }
        }

        public string PORTAL
        {
            get => __portal_server;
            set
            {
                __portal_server = value;
                AppManager.Instance.JustUserPreferences.PortalServer = value;
            }
        }
    }
}
