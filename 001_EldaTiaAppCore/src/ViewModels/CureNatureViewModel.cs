/*
 * Gives a web view page its address and its session data. The address is the configured web view
 * server base plus a fixed route. The app-data string takes its values from the injected sync
 * properties. The constructor hides the toolbar and allows landscape.
 */
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Core.ViewModels
{
    public class CureNatureViewModel : WebViewBaseViewModel
    {
        public IJustSyncProperties SyncPropertiesJust { get; private set; }
        public readonly string CURE_NATURE_URL = $"{Config.StaticConf.SyncServiceNames.ServerWebView}/#/ho-cura-della-natura";

        public CureNatureViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            this.SyncPropertiesJust = iSyncPropertiesJust;
            this.ShowToolbar = false;
            this.EnableLandscape = true;
        }

        public override string GetWebViewUrl()
        {
            return CURE_NATURE_URL;
        }

        /// <summary>
        /// The access token and the two codes go as they are into a JSON object with the keys
        /// token, codAzi and codInc.
        /// </summary>
        public override string GetAppDataString()
        {
            // AccessToken, codico struttura e codice incaricata
            return "{\"token\": \"" + SyncPropertiesJust.AccessToken + "\", \"codAzi\": \"" + SyncPropertiesJust.CodAzienda + "\" , \"codInc\": \"" + SyncPropertiesJust.CodIncaricata + "\" }";
        }
    }
}
