/*
 * Sets up a web view for the server's products info page. It uses a fixed URL from static config,
 * an empty app data string and external links kept inside the web view. Device and user request
 * headers are built on each call.
 */
using System.Collections.Generic;
using EldaTia.App.Core.Config;
using Microsoft.Maui.Devices;

namespace EldaTia.App.Core.ViewModels
{
    public class InfoProductsViewModel : WebViewBaseViewModel
    {
        /// <summary>
        /// Read once from StaticConf when the instance is created.
        /// </summary>
        public readonly string INFO_PRODUCTS_URL = StaticConf.SyncServiceNames.ServerInfoProductsPage;

        public InfoProductsViewModel() : base() => OpenExternalLinkInWebView = true;

        public override string GetAppDataString() => "";

        public override string GetWebViewUrl() => INFO_PRODUCTS_URL;
        
        /// <summary>
        /// Built anew on every call, so the username and bearer token are read from preferences at
        /// that moment, not cached.
        /// </summary>
        public override Dictionary<string, string> GetHeaders() => new Dictionary<string, string>
            {
                {"aj-appversion", AppManager.Instance.JustUserPreferences.CurrentAppVersion},
                {"aj-devid", AppManager.Instance.SyncPropertiesJust.DeviceIDServer},
                {"aj-devidiom", DeviceInfo.Idiom.ToString()},
                {"aj-devmanuf", DeviceInfo.Manufacturer},
                {"aj-devmodel", DeviceInfo.Model},
                {"aj-devplatform", DeviceInfo.Platform.ToString()},
                {"aj-devversion", DeviceInfo.VersionString},
                {"aj-user",AppManager.Instance.JustUserPreferences.Username },
                {"Authorization","Bearer " + AppManager.Instance.JustUserPreferences.AccessToken},
            };
    }
}
