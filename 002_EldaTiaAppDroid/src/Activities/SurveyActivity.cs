/*
 * Shows survey questions in a WebView whose pages are driven by a survey client held by the view
 * model. Each client event is moved onto the UI thread and either loads the URL it carries (a
 * question, no question or stop) or starts or ends the loading indicator and reports errors. On
 * every resume connectivity is checked and the client connects if it is not already connected.
 * Finish disconnects it.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using EldaTia.App.Core.SignalR;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;


namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "SurveyActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SurveyActivity : BasePageActivity<SurveyViewModel>
    {
        WebView webView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            LayoutInflater.Inflate(Resource.Layout.webview_layout, frameLayout);

            SetToolbar();
            InitializeWebView();
            SetClientHandler();
        }

        void SetToolbar()
        {
            // The title text comes from the view model's text source under the key "Title".
            titleToolbar.Text = ViewModel.TextSource.GetText("Title");
            titleToolbar.TextSize = 18;
        }

        private void InitializeWebView()
        {
            // The null check keeps repeated calls from creating a second bridge on the same
            // WebView.
            if (webView == null)
            {

                webView = FindViewById<WebView>(Resource.Id.webview);
                JavaScriptInterface JSInterface = new JavaScriptInterface(this, webView);

                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.SetAppCacheEnabled(false);
                // File URLs get no access to other files or origins; JavaScript stays on for the
                // "AppHandler" bridge.
                webView.Settings.AllowFileAccessFromFileURLs = false;
                webView.Settings.AllowUniversalAccessFromFileURLs = false;
                webView.SetWebChromeClient(new WebChromeClient());
                webView.Settings.CacheMode = Android.Webkit.CacheModes.NoCache;
                webView.AddJavascriptInterface(JSInterface, "AppHandler");
            }
        }

        private void SetClientHandler()
        {
            // No question, stop and load question all end in GoToURL, so the client decides which
            // page the user sees for each state.
            ViewModel.SurveyClient.OnNoQuestion += (string url) =>
            {
                // Client events may be raised off the UI thread; RunOnUiThread keeps WebView and
                // indicator calls on the UI thread.
                RunOnUiThread(() =>
                {
                    GoToURL(url);
                });
            };

            ViewModel.SurveyClient.OnStopQuestion += (string url) =>
            {
                RunOnUiThread(() =>
                {
                    GoToURL(url);
                });
            };

            // While connecting, the progress view shows a connecting text and the loading
            // indicator starts; OnConnected, OnError and OnDisconnected end it.
            ViewModel.SurveyClient.OnConnecting += () =>
            {
                RunOnUiThread(() =>
                {
                    textProgressView.Text = "Connessione in corso...";
                    ViewModel.OnLoadingStart?.Invoke();
                });
            };

            ViewModel.SurveyClient.OnConnected += () =>
            {
                RunOnUiThread(() =>
                {
                    ViewModel.OnLoadingEnd?.Invoke();
                });
            };

            // An error ends the loading indicator and shows the exception message through the view
            // model's default message dialog.
            ViewModel.SurveyClient.OnError += (Exception err) =>
            {
                RunOnUiThread(() =>
                {
                    ViewModel.OnLoadingEnd?.Invoke();
                    ViewModel.OnDefaultMessage?.Invoke("Errore", err.Message, "OK", "Annulla", null, null);
                });
            };

            ViewModel.SurveyClient.OnReconnected += () =>
            {
                RunOnUiThread(() =>
                {
                });
            };

            ViewModel.SurveyClient.OnDisconnected += () =>
            {
                RunOnUiThread(() =>
                {
                    ViewModel.OnLoadingEnd?.Invoke();
                });
            };

            ViewModel.SurveyClient.OnLoadQuestion += (SurveyQuestion question) =>
            {
                RunOnUiThread(() =>
                {
                    GoToURL(question.Url);
                });
            };
        }

        private void GoToURL(string url)
        {
            webView.LoadUrl(url);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Connectivity is checked before connecting; the isConnected test avoids a second
            // connect when the activity resumes while still connected.
            RunOnUiThread(() =>
            {
                ViewModel.CheckConnectivity.Execute();
                if (!ViewModel.SurveyClient.isConnected)
                {
                    ViewModel.Connect();
                }
            });
        }

        /// <summary>
        /// The client is disconnected after the activity finishes, so the connection is closed
        /// whenever this page goes away through Finish.
        /// </summary>
        public override void Finish()
        {
            base.Finish();
            ViewModel.Disconnect();
        }
    }
}
