/*
 * Configures a web view that shows the help page. It sends device and user details as HTTP headers
 * and passes no app data.
 */
using System;
using System.Collections.Generic;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Utilities;
using Microsoft.Maui.Devices;

namespace EldaTia.App.Core.ViewModels
{
    public class TutorialViewModel : WebViewBaseViewModel
    {
        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        /// <summary>
        /// Evaluated once per instance at creation; GetWebViewUrl returns this same value.
        /// </summary>
        public readonly string TUTORIAL_URL = new HttpHeadersUtils().GetHelpPageUrl();

        public TutorialViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            SyncPropertiesJust = iSyncPropertiesJust;

            OpenExternalLinkInWebView = true;
            ToolbarTitle = AppResources.TutorialViewModel_Title;
        }

        public override string GetWebViewUrl()
        {
            return TUTORIAL_URL;
        }

        public override string GetAppDataString()
        {
            return "";
        }

        public override Dictionary<string, string> GetHeaders()
        {
            Dictionary<String, String> headers = new Dictionary<String, String>();
            // Values come from the AppManager singleton rather than the injected session object. A
            // null value is stored as it is, and an empty token gives the header "Bearer ".
            headers.Add("aj-appversion", AppManager.Instance.JustUserPreferences.CurrentAppVersion);
            headers.Add("aj-devid", AppManager.Instance.SyncPropertiesJust.DeviceIDServer);
            headers.Add("aj-devidiom", DeviceInfo.Idiom.ToString());
            headers.Add("aj-devmanuf", DeviceInfo.Manufacturer);
            headers.Add("aj-devmodel", DeviceInfo.Model);
            headers.Add("aj-devplatform", DeviceInfo.Platform.ToString());
            headers.Add("aj-devversion", DeviceInfo.VersionString);
            headers.Add("aj-user", AppManager.Instance.JustUserPreferences.Username);
            headers.Add("Authorization", $"Bearer {AppManager.Instance.JustUserPreferences.AccessToken}");
            return headers;
        }
        

     }
}
