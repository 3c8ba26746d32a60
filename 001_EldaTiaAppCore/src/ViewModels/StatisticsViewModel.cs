/*
 * Supplies the statistics web view with its address and with a JSON string holding the access
 * token, company code and agent code taken from the injected sync properties. The values are
 * concatenated into the JSON text exactly as they are stored.
 */
using System.Diagnostics.CodeAnalysis;
using MvvmCross;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Enums;
using MvvmCross.Commands;
using EldaTia.App.Core.SignalR;
using static EldaTia.App.Core.Config.StaticConf;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using static EldaTia.App.Core.Config.LanguageKeys;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// ViewModels class for Statistics Screen
    /// </summary>
    public class StatisticsViewModel : JustViewModelBase
    {
        /// <summary>
        /// Built once per instance from the web view server base plus the statistics route.
        /// </summary>
        public readonly string STATISTICS_URL = SyncServiceNames.ServerWebView + "/#/statistics";
        public string AppBackString = "javascript:window.AppBack()";
        private IDB db;
        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        public StatisticsViewModel(IJustSyncProperties iSyncPropertiesJust) : base()
        {
            SyncPropertiesJust = iSyncPropertiesJust;

        }
        public override void Activate()
        {
            base.Activate();
            // The database context is fetched again on each Activate rather than once in the
            // constructor.
            db = DBEngine.ApplicationDataContext.CtxV2Extender;
        }
        public override void Refresh()
        {

            base.Refresh();

        }

        public string getAppDataString()
        {
            return "{\"token\": \"" + SyncPropertiesJust.AccessToken + "\", " +
            "\"codAzi\": \"" + SyncPropertiesJust.CodAzienda + "\" , " +
            "\"codInc\": \"" + SyncPropertiesJust.CodIncaricata + "\" }";
        }
    }
}
