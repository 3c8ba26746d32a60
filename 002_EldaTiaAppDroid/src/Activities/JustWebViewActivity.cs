/*
 * Loads a URL with request headers into a plain WebView. When the page starts a download that
 * carries a content disposition, the same URL is fetched again through a WebClient, the bytes are
 * saved to the temp directory and the file is opened in an external app. OnCreate shows the
 * loading indicator, then inflates and loads through RunOnUiThread. The Download event leads to
 * InternalGetURL, whose completion handler validates the file name, writes the file and passes it
 * to ShowDocument, which then closes the view model. A failure in either step ends in a
 * maintenance alert with the indicator hidden.
 */
using _Microsoft.Android.Resource.Designer;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using Android.App;
using Android.OS;
using Android.Webkit;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mime;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "JustWebViewActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class JustWebViewActivity : BasePageActivity<WebViewModel>
    {
        private WebView webView;
        private WebClient _webClient = new WebClient();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ShowUILoadingIndicator();

            RunOnUiThread(() =>
            {
                InternalGoToURL();
            });
        }

        void InternalGoToURL()
        {
            LayoutInflater.Inflate(Resource.Layout.webview_puro, frameLayout);
            webView =  FindViewById<WebView>(Resource.Id.webViewPuro);

            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.SetAppCacheEnabled(false);

            webView.Settings.AllowFileAccessFromFileURLs = true;
            webView.Settings.AllowUniversalAccessFromFileURLs = true;

            webView.SetWebChromeClient(new WebChromeClient());

            // Caching is turned off both through the app cache and the cache mode, so every load
            // goes to the network.
            webView.Settings.CacheMode = CacheModes.NoCache;
            webView.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
            webView.Settings.LoadWithOverviewMode = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.DisplayZoomControls = false;
            webView.Settings.UseWideViewPort = true;

 

            Dictionary<string, string> headers = new Dictionary<string, string>();
            foreach (var header in ViewModel.Parameters.Headers)
            {
                // Headers with a null value are dropped before LoadUrl.
                if(header.Value != null)
                {
                    headers.Add(header.Key, header.Value);
                }
            }

            webView.Download += new EventHandler<DownloadEventArgs>(WebView_Download);

            webView.LoadUrl(ViewModel.Parameters.Url, headers);

            // The indicator is hidden as soon as LoadUrl is issued, not when the page finishes
            // loading.
            HideUILoadingIndicator();
        }


        void WebView_Download(object sender, DownloadEventArgs e)
        {
            // Only downloads that carry a Content-Disposition are fetched; all others are ignored.
            if (!string.IsNullOrEmpty(e.ContentDisposition))
            {
                InternalGetURL();
            }
        }

        /// <summary>
        /// The download re-requests ViewModel.Parameters.Url, not the URL reported by the download
        /// event, with the parameter headers added to the shared WebClient.
        /// </summary>
        void InternalGetURL()
        {
            ShowUILoadingIndicator();

            Dictionary<string, string> headers = new Dictionary<string, string>();
            foreach (var header in ViewModel.Parameters.Headers)
            {
                _webClient.Headers.Add(header.Key, header.Value);
                headers.Add(header.Key, header.Value);
            }

            try
            {
                // An invalid URL makes the Uri constructor throw, which lands in the catch that
                // hides the indicator and shows the alert.
                var url = new Uri(ViewModel.Parameters.Url);
                _webClient.DownloadDataCompleted += OnDownloadCompleted;
                _webClient.DownloadDataAsync(url);
            }
            catch
            {
                HideUILoadingIndicator();
                ShowAlertMessageNotification(GetString(Resource.String.maintainance_title), GetString(Resource.String.maintainance_message), LanguageKeys.MessageType.Error);
            }
        }

        public void ShowDocument(string filePath)
        {
            string fileName = Path.GetFileName(filePath);

            OpenFileRequest openFileRequest = new OpenFileRequest(fileName, new ReadOnlyFile(filePath));
            // Launcher.OpenAsync hands the file to whatever app handles it. Its task is not
            // awaited, so the view model is closed right away.
            Launcher.OpenAsync(openFileRequest);

            ViewModel.CloseViewModel();
        }

        private void OnDownloadCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            
            try
            {
                byte[]? result = e.Result;
                // A null or zero-length body is treated as an error and ends in the alert.
                if (result != null && result.Length > 0)
                {
                    string contentDispositionHeader = new HttpHeadersUtils().GetResponseHeader(_webClient, "Content-Disposition");
                    if (!string.IsNullOrEmpty(contentDispositionHeader))
                    {
                        ContentDisposition contentDisposition = new ContentDisposition(contentDispositionHeader);
                        // GetFileName strips any directory part from the header's file name, so
                        // ../x.pdf becomes x.pdf.
                        string temp_filename = System.IO.Path.GetFileName(contentDisposition.FileName ?? string.Empty);
                        string tempDir = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath()).TrimEnd(System.IO.Path.DirectorySeparatorChar);
                        var filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempDir, temp_filename));
                        // The write is refused unless the name is not empty, ., or .., and the
                        // resolved path sits directly in the temp directory.
                        if (string.IsNullOrEmpty(temp_filename) || temp_filename == "." || temp_filename == ".."
                            || !string.Equals(System.IO.Path.GetDirectoryName(filePath), tempDir, StringComparison.Ordinal))
                        {
                            throw new Exception("Errore File!");
                        }
                        // Any existing file with the same name is replaced.
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                        File.WriteAllBytes(filePath, result);
                        ShowDocument(filePath);
                    }
                    else
                        throw new Exception("Errore File!");
                }
                else
                    throw new Exception("File vuoto!");

            }catch
            {
                ShowAlertMessageNotification(GetString(Resource.String.maintainance_title), GetString(Resource.String.maintainance_message), LanguageKeys.MessageType.Error);
            }
            finally
            {
                // finally hides the indicator on success and failure alike.
                HideUILoadingIndicator();
            }
        }
    }
}
