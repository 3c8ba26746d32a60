/*
 * Supplies the address of a web page and the session data that page receives.
 */
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Utilities;
using Newtonsoft.Json;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Localization;
using MvvmCross.Commands;
using EldaTia.App.Core.DBEngine;

namespace EldaTia.App.Core.ViewModels
{
    public class TratteViewModel : JustViewModelBase
    {
        IDB db;
        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        /// <summary>
        /// A hash route on the configured web-view server, so the part after # is resolved inside
        /// the page.
        /// </summary>
        public readonly string TRATTE_URL = StaticConf.SyncServiceNames.ServerWebView + "/#/confirm-tratte";
        public string AppBackString = "javascript:window.AppBack()";
        public TratteViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            SyncPropertiesJust = iSyncPropertiesJust;
        }

        public override void Activate()
        {
            base.Activate();
            // The database context is taken on activation, not in the constructor.
            db = ApplicationDataContext.CtxV2Extender;
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        public string getAppDataString()
        {
            // Builds the JSON by plain concatenation: values are inserted as they are, and a null
            // one becomes an empty string between its quotes.
            return "{\"token\": \""+ SyncPropertiesJust.AccessToken + "\", \"codAzi\": \"" + SyncPropertiesJust.CodAzienda + "\" , \"codInc\": \"" + SyncPropertiesJust.CodIncaricata + "\", \"level\": \"" + SyncPropertiesJust.Livello + "\" }";
        }
    }
}
