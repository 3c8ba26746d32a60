/*
 * Configures a web view for the order-confirmation page. It supplies the page URL and a JSON
 * string with the sync access token and the company and agent codes. It also holds JavaScript
 * snippets the host runs to call the page's filter, call and refresh functions.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;

namespace EldaTia.App.Core.ViewModels
{
    public class ConfermaOrdiniViewModel : WebViewBaseViewModel
    {
        public enum ConfermaOrdiniFilterState { NO_CONF, CONF, ALL, ACTIVE, COMPLETED };
        public ConfermaOrdiniFilterState Filter { get; set; } = ConfermaOrdiniFilterState.ALL;

        /// <summary>
        /// Movimenti API Token
        /// </summary>
        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        public readonly string CONFIRM_ORDERS_URL = StaticConf.SyncServiceNames.ServerWebView + "/#/confirm-orders";
        
        /// <summary>
        /// CallAppFilterString fills the {0} placeholder with the enum name, so ALL gives
        /// javascript:window.AppFilter("ALL").
        /// </summary>
        public string AppFilterString = "javascript:window.AppFilter(\"{0}\")";
        public string AppCallString = "javascript:window.AppCall()";
        public string AppRefreshString = "javascript:window.RefreshData()";

        public ConfermaOrdiniViewModel(IJustSyncProperties syncPropertiesJust)
        {
            SyncPropertiesJust = syncPropertiesJust;
            ToolbarTitle = AppResources.ConfermaOrdiniViewModel_Title;
            ShowToolbarRightButton = true;
        }

        public override string GetAppDataString()
        {
            // Produces an object with token, codAzi and codInc keys, read from the sync properties
            // on each call.
            return "{\"token\": \"" + SyncPropertiesJust.AccessToken + "\", \"codAzi\": \"" + SyncPropertiesJust.CodAzienda + "\" , \"codInc\": \"" + SyncPropertiesJust.CodIncaricata + "\" }";
        }

        public override string GetWebViewUrl()
        {
            return CONFIRM_ORDERS_URL;
        }

        public string CallAppFilterString(ConfermaOrdiniFilterState stateFilter)
        {
            return string.Format(AppFilterString, stateFilter.ToString());
        }
    }
}
