/*
 * Generic base for pages that host a web app in a WebView driven by a WebViewBaseViewModel.
 * OnCreate sets up the toolbar from the view model, inflates the WebView, exposes a
 * JavaScriptInterface to page scripts as AppHandler and maps its close, loader and message events
 * onto view model callbacks. Until the page reports it has finished loading, OnResume checks
 * internet on a background task. It then either loads the view model's URL with its headers and
 * app data, or shows a maintenance alert and closes after five seconds. Back navigation is passed
 * to the page through its window.AppBack function.
 */
using _Microsoft.Android.Resource.Designer;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Droid.Src.WebClient;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Webkit;
using Java.Interop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EldaTia.App.Droid.Activities
{
    public class JustWrapperWebViewActivity<T> : BasePageActivity<T> where T : WebViewBaseViewModel
    {
        ISharedPreferences prefs;
        protected JavaScriptInterface javascriptInterface;
        protected WebView webView;
        /// <summary>
        /// Set once the page signals OnStopLoader; from then on OnResume no longer loads the page
        /// again.
        /// </summary>
        private bool pageLoaded;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            if (!ViewModel.ShowToolbar)
            {
                // Hiding the header frame removes the toolbar entirely when the view model asks
                // for none.
                frameTestataTopLayout.Visibility = Android.Views.ViewStates.Gone;

            }

            titleToolbar.Text = (!string.IsNullOrEmpty(ViewModel.ToolbarTitle)) ? ViewModel.ToolbarTitle : "";
            ToolbarTitleSize();

            ManageRightButton();


            LayoutInflater.Inflate(Resource.Layout.webview_puro, frameLayout);


            prefs = AndroidX.Preference.PreferenceManager.GetDefaultSharedPreferences(this);


            webView = FindViewById<WebView>(Resource.Id.webViewPuro);
            // The interface is created before the client is set and before it is registered, and
            // its events are wired afterwards.
            javascriptInterface = new JavaScriptInterface(this, webView);
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.SetAppCacheEnabled(false);

            
            SetWebClient();

        
            webView.Settings.CacheMode = CacheModes.NoCache;
            webView.AddJavascriptInterface(javascriptInterface, "AppHandler");
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.DisplayZoomControls = false;

            

            javascriptInterface.OnWebViewClose += () =>
            {
                ViewModel.CloseViewModel();
            };

            javascriptInterface.OnStopLoader += () =>
            {
                pageLoaded = true;
                // Loader callbacks fire only when the view model's StartLoading is true.
                if (ViewModel.StartLoading)
                {
                    ViewModel.OnLoadingEnd?.Invoke();
                }
            };

            javascriptInterface.OnStartLoader += () =>
            {
                if (ViewModel.StartLoading)
                {
                    ViewModel.OnLoadingStart?.Invoke();
                }
            };

            javascriptInterface.OnShowMessage += (message, messageType) =>
            {
                // Messages from the page script appear as a five-second alert titled with the app
                // name.
                ViewModel.OnAlertMessage?.Invoke(GetString(EldaTia.App.Droid.Resource.String.app_name), message, messageType, new TimeSpan(0, 0, 5), null, null);
            };

        }

        /// <summary>
        /// Empty hook that subclasses override to adjust the title size.
        /// </summary>
        protected virtual void ToolbarTitleSize()
        {

        }

        void ManageRightButton()
        {
            if (ViewModel.ShowToolbarRightButton)
            {
                InflateRightButton();
            }
        }

        /// <summary>
        /// Empty hook for subclasses, called only when ShowToolbarRightButton is true.
        /// </summary>
        protected virtual void InflateRightButton()
        {

        }

        protected override void OnResume()
        {
            base.OnResume();

            async void InternalLoadUrl()
            {

                await ViewModel.DoSomethingBeforeLoadUrl();
                // DoSomethingBeforeLoadUrl is awaited first, so AppData reflects whatever it
                // prepares before the page is requested.
                javascriptInterface.AppData = ViewModel.GetAppDataString();

                Dictionary<string, string> headers = ViewModel.GetHeaders();
                webView.LoadUrl(ViewModel.GetWebViewUrl(), headers);
            }

            async void TaskForInternet()
            {
                bool connected = await ViewModel.NetworkManager.IsInternetAvailableAsync();

                // Both branches return to the UI thread because this check runs inside Task.Run.
                if (connected == true)
                {
                    RunOnUiThread(() =>
                    {
                        InternalLoadUrl();
                    });
                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        if (ViewModel.StartLoading)
                        {
                            ViewModel.OnLoadingEnd?.Invoke();
                        }
                        ViewModel.OnAlertMessage?.Invoke(GetString(EldaTia.App.Droid.Resource.String.maintainance_title),
                                   GetString(EldaTia.App.Droid.Resource.String.maintainance_message),
                                   LanguageKeys.MessageType.INFO,
                                   new TimeSpan(0, 0, 5), null, null);

                        // A one-shot 5000 ms timer closes the page once the five-second alert
                        // ends. Elapsed fires off the UI thread, which is why the close goes
                        // through RunOnUiThread.
                        var timer = new System.Timers.Timer();
                        timer.Interval = 5000;
                        timer.AutoReset = false;
                        timer.Elapsed += (sender, e) => { RunOnUiThread(() => ViewModel.CloseViewModel()); };
                        timer.Start();
                    });

                }
            };

            // After the page has reported loaded, later resumes skip both the loader and the
            // reload.
            if (!pageLoaded)
            {
                if (ViewModel.StartLoading)
                {
                    ViewModel.OnLoadingStart?.Invoke();
                }

                Task.Run(TaskForInternet);
            }

        }

        public override void OnBackPressed()
        {
            // The page decides what back means; the activity does not finish here by itself.
            webView.LoadUrl("javascript:window.AppBack()");
        }

        protected override void ToolbarNavClick(object sender, global::AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            webView.LoadUrl("javascript:window.AppBack()");
        }

        void SetWebClient()
        {
            // Without external-link handling only a plain WebChromeClient is set. Otherwise a
            // default WebViewClient keeps link navigation inside the WebView, and a
            // VideoEnabledWebChromeClient receives the frame layout and the WebView.
            if (ViewModel.OpenExternalLinkInWebView == false)
            {
                webView.SetWebChromeClient(new WebChromeClient());

                return;
            }


            webView.SetWebViewClient(new Android.Webkit.WebViewClient());

            webView.SetWebChromeClient(new VideoEnabledWebChromeClient(frameLayout, webView));

        }
    }
}
