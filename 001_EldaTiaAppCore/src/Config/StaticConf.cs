using System;
using System.Collections.Generic;

namespace EldaTia.App.Core.Config
{
    /// <summary>
    /// App-wide state flags and settings shared by the view models and the activities.
    /// </summary>
    public static class StaticConf
    {
        public static bool isLogged = false;
        public static bool isLoginSkipped = false;
        public static bool isFirstOpenApp = true;
        public static bool isDateLastSyncMessageShowed = true;
        public static bool isPasswordExpiredMessageShowed = false;
        public static bool syncForFirstLogin = false;
        public static bool hasCheckCloudApiURL = false;
        public static bool isCheckCloudApiLoading = false;

        /// <summary>
        /// Reset code received from a link, copied into the reset password screen once.
        /// </summary>
        public static string CodReset;

        /// <summary>
        /// Currency symbol shown beside the totals, by company code.
        /// </summary>
        public static Dictionary<string, string> CompanyCurrencyDictionary = new Dictionary<string, string>()
        {
            { "JUST1", "€" },
        };

        /// <summary>
        /// Server addresses, all built from one base address: the environment variable
        /// ELDATIA_SERVER, or http://localhost:5080/ when it is not set.
        /// </summary>
        public static class SyncServiceNames
        {
            private static readonly string ServerBase = GetServerBase();

            private static string GetServerBase()
            {
                var server = Environment.GetEnvironmentVariable("ELDATIA_SERVER");
                if (string.IsNullOrEmpty(server))
                    server = "http://localhost:5080/";
                return server.EndsWith("/") ? server : server + "/";
            }

            public static readonly string ServerAPI = ServerBase + "api/";
            public static readonly string ServerAppAPI = ServerBase + "app/";
            public static readonly string ServerAPIReclutamenti = ServerBase + "reclutamenti/";
            public static readonly string ServerWebView = ServerBase + "web";
            public static readonly string ServerSignalR = ServerBase + "hubs/survey";
            public static readonly string ServerAnalyticsAPIRoute = ServerBase;
            public static readonly string ServerHelpPage = ServerBase + "web/help";
            public static readonly string ServerCalendarPage = ServerBase + "web/calendar";
            public static readonly string ServerInfoProductsPage = ServerBase + "web/infoproducts";

            public static readonly bool ServerIsDEV = false;
            public static readonly bool ServerIsTEST = false;
        }

        public enum EntityEditPageMode
        {
            NEW,
            EDIT,
            CREATE
        }

        public enum ScanQRMode
        {
            SINGLE,
            CONTINUOUSLY
        }
    }
}
