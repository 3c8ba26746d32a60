/*
 * Hosts an order-proposal web page in a WebView and connects it to the view model through a
 * JavaScript bridge registered under the name "AppHandler". OnCreate sets up the optional delete
 * menu and the WebView with caching turned off. It then subscribes to the bridge's events, which
 * pass loader state, order totals, messages and close requests to the view model and store the
 * products JSON in default shared preferences. OnResume loads the page only while pageLoaded is
 * false. It checks connectivity, pushes pending data or checks the token, and hands the stored
 * products to the bridge as AppData before loading the URL. Back and toolbar navigation load the
 * view model's AppBackString into the page instead of finishing the activity.
 */
using System;
using Android.OS;
using Android.Webkit;
using Android.App;
using Android.Content;
using EldaTia.App.Droid.Src.Utilities;
using EldaTia.App.Core.Config;
using AndroidX.Preference;
using EldaTia.App.Core;
using EldaTia.App.Core.ViewModels;
using static EldaTia.App.Core.Config.LanguageKeys;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "Proposta d'ordine", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

    public class PropostaOrdineActivity : BasePageActivity<PropostaOrdineViewModel>
    {
        /// <summary>
        /// Default shared preferences, which keep the products JSON under ViewModel.PRODOTTI
        /// between page loads; OnResume reads it back.
        /// </summary>
        ISharedPreferences prefs;
        private WebView webView;
        private JavaScriptInterface javascriptInterface;
        /// <summary>
        /// Set only when the page reports that its loader stopped. Until then every OnResume starts
        /// a new load, so a resume after a completed load leaves the page as it is.
        /// </summary>
        private bool pageLoaded;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            titleToolbar.Text = GetString(Resource.String.MainActivity_ButtonOrder);
            // The delete menu is added only when the view model allows it, and its item is routed
            // to ConfirmRemovePDO.
            if (ViewModel.ShowDeletePdo)
            {
                toolbar.InflateMenu(Resource.Menu.PdoMenu);
                toolbar.MenuItemClick += (object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e) => {

                    var idItem = e.Item.ItemId;

                    if(idItem == Resource.Id.action_delete_pdo)
                    {
                        ViewModel.ConfirmRemovePDO();
                    }
                };
            }

            LayoutInflater.Inflate(Resource.Layout.PropostaOrdineLayout, frameLayout);
            prefs = PreferenceManager.GetDefaultSharedPreferences(this);

            webView = FindViewById<WebView>(Resource.Id.vistaWeb);
            // The bridge is created before it is registered so that its events can be subscribed
            // below.
            javascriptInterface = new JavaScriptInterface(this, webView);
            webView.Settings.JavaScriptEnabled = true;
            webView.SetWebChromeClient(new WebChromeClient());
            webView.Settings.SetAppCacheEnabled(false);
            // With caching off, each LoadUrl fetches the page again.
            webView.Settings.CacheMode = CacheModes.NoCache;
            webView.AddJavascriptInterface(javascriptInterface, "AppHandler");

            javascriptInterface.OnWebViewClose += ()=>
            {
                ViewModel.CloseViewModel();
            };

            javascriptInterface.OnStopLoader += () =>
            {
                pageLoaded = true;
                ViewModel.OnLoadingEnd?.Invoke();
            };

            javascriptInterface.OnStartLoader += () =>
            {
                ViewModel.OnLoadingStart?.Invoke();
            };

            javascriptInterface.OnTotalOrderRetrieved += (float obj) =>
            {
                ViewModel.InsertTotaleOrdine(obj);
            };

            javascriptInterface.OnShowMessage += (message, messageType) =>
            {
                ViewModel.OnAlertMessage?.Invoke(GetString(Resource.String.PropostaOrdine_AlertTitle), message, messageType, TimeSpan.FromSeconds(5), null, null);
            };

            // Products sent by the page are written with Commit so the next OnResume can read them
            // and pass them back through AppData.
            javascriptInterface.OnProductsRetrieved += (string obj) =>
            {
                var editor = prefs.Edit();
                editor.PutString(ViewModel.PRODOTTI, obj);
                var commitEdit = editor.Commit();
            };
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (!pageLoaded)
            {
                ViewModel.OnLoadingStart?.Invoke();
                // The connectivity check runs on a Task so its await does not hold the UI thread.
                // The sync work and the WebView calls are posted back with RunOnUiThread.
                new System.Threading.Tasks.Task(
                async () =>
                {
                    var isInternetAvailable = await ViewModel.NetworkManager.IsInternetAvailableAsync();
                    if (isInternetAvailable)
                    {
                        RunOnUiThread(
                            async () =>
                            {
                                // If the pending count is above zero, local data is pushed first;
                                // otherwise only the token is checked. In both cases the page is
                                // loaded afterwards.
                                var pendingData = await AppManager.Instance.SyncAllData.IsThereSomeToSyncForFastPush();
                                if (pendingData > 0)
                                {
                                    await AppManager.Instance.SyncAllData.FastPushForWebview();
                                }
                                else
                                {
                                    await AppManager.Instance.WebApiHelper.CheckTokenValidity();
                                }

                                // "{}" is used when no products have been stored yet.
                                var productsJson = prefs.GetString(ViewModel.PRODOTTI, "{}");

                                // AppData is set before LoadUrl so it is already in place when the
                                // page queries the bridge.
                                javascriptInterface.AppData = ViewModel.getAppDataString(productsJson);

                                webView.LoadUrl(ViewModel.PROPOSTA_ORDINE_URL);
                            }
                        );
                    }
                    else
                    {
                        ViewModel.OnLoadingEnd?.Invoke();
                        ViewModel.OnAlertMessage?.Invoke(GetString(Resource.String.Error_Title), GetString(Resource.String.Error_NoInternetConnection), MessageType.Information, TimeSpan.FromSeconds(5), null, null);

                        // When offline, the alert lasts five seconds and the view model is closed
                        // after the same 5000 ms. With AutoReset false the timer fires only once.
                        var timer = new System.Timers.Timer { Interval = 5000, AutoReset = false }; // How long do you want to wait (ms)?
                        timer.Elapsed += (sender, e) =>
                        {
                            ViewModel.CloseViewModel();
                        };
                        timer.Start();
                    }
                }).Start();
            }
        }

        /// <summary>
        /// Toolbar navigation does not finish the activity. It loads AppBackString in the page, and
        /// any close request comes back through OnWebViewClose.
        /// </summary>
        protected override void ToolbarNavClick (object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            webView.LoadUrl(ViewModel.AppBackString);
        }


        /// <summary>
        /// Back follows the same path as toolbar navigation, so the page controls leaving the
        /// screen.
        /// </summary>
        public override void OnBackPressed()
        {
            webView.LoadUrl(ViewModel.AppBackString);
        }

    }
}
