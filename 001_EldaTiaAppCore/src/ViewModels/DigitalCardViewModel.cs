using System;
using System.IO;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using AnalyticsTrack.SDK.Enums;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using static EldaTia.App.Core.Utilities.EldaTiaRoles;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Web page showing the user's digital badge. The page hands the badge PDF back as base64 and
    /// the view model turns it into a file and shares it.
    /// </summary>
    public class DigitalCardViewModel : WebViewBaseViewModel
    {
        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        /// <summary>
        /// Fixed at construction from the configured web view server plus the badge route.
        /// </summary>
        public readonly string DIGITAL_CARD_URL = StaticConf.SyncServiceNames.ServerWebView + "/#/digital-card";

        public string AppSearchString = "javascript:window.AppSearch()";
        public string AppShareString = "javascript:window.AppShare()";

        /// <summary>
        /// Only an administrator may look up badges other than her own, so only she gets the
        /// search button.
        /// </summary>
        public bool ShowSearchButton => SyncPropertiesJust.UserRoles.IsInRole(RoleKey.APP_ADMIN);

        public DigitalCardViewModel(IJustSyncProperties syncPropertiesJust)
        {
            SyncPropertiesJust = syncPropertiesJust;
            ToolbarTitle = TextSource.GetText("Title");
            ShowToolbarRightButton = true;
        }

        public override string GetAppDataString()
        {
            // Built by concatenation, so a value containing a quote or backslash would break the
            // JSON passed to the page.
            return "{\"token\": \"" + SyncPropertiesJust.AccessToken + "\", \"codAzi\": \"" + SyncPropertiesJust.CodAzienda + "\" , \"codInc\": \"" + SyncPropertiesJust.CodIncaricata + "\" }";
        }

        public override string GetWebViewUrl()
        {
            return DIGITAL_CARD_URL;
        }

        public byte[] GetCardFileArray(string fileBase64)
        {
            return Convert.FromBase64String(fileBase64);
        }

        /// <summary>
        /// For example "Tesserino_00100.pdf" with the Italian prefix; an empty code gives
        /// "Tesserino_.pdf".
        /// </summary>
        public string GetCardFileName(string codInc)
        {
            return $"{TextSource.GetText("FileNamePrefix")}_{codInc}.pdf";
        }

        /// <summary>
        /// Writes the PDF in the app folder, replacing a previous badge with the same name, then
        /// offers it to the system share sheet. A failure is only tracked.
        /// </summary>
        public async Task SharePdf(byte[] cardFile, string fileName)
        {
            try
            {
                string filePath = Path.Combine(AppManager.Instance.FileHelper.GetAppFolderPath(), fileName);
                File.WriteAllBytes(filePath, cardFile);

                await Share.RequestAsync(new ShareFileRequest(TextSource.GetText("ShareText"), new ShareFile(filePath)));
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione SharePdf()", ex.StackTrace, AnalyticsLevels.ERROR);
            }
        }
    }
}
