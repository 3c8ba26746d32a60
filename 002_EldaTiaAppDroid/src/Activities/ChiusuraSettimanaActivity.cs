/*
 * Hosts the weekly closing web page in a WebView and bridges it to the view model through a
 * JavaScript interface exposed to the page as "AppHandler". OnCreate sets up the WebView and
 * routes each page callback to the view model: closing, loader start and stop, messages, the week
 * name, deleting an order, and saving the product JSON. OnResume loads the page only while
 * pageLoaded is false. It first checks connectivity, then pushes pending sync data or checks the
 * token, and finally injects app data and loads the URL. If there is no connection it shows an
 * alert and closes after five seconds. Pause and back press hand control to the page by loading
 * view-model strings.
 */
using System;
using System.Timers;
using Timer = System.Timers.Timer;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using AndroidX.Preference;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using Java.Lang;
using LanguageKeys = EldaTia.App.Core.Config.LanguageKeys;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "Chiusura settimana", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChiusuraSettimanaActivity : BasePageActivity<ChiusuraSettimanaViewModel>
    {
        private ISharedPreferences prefs;
        private JavaScriptInterface javascriptInterface;

        private WebView webView;

        // prevent from reload web view on resume (i.e. when returns from Home)
        private bool pageLoaded = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            frameTestataTopLayout.Visibility = Android.Views.ViewStates.Gone;

            prefs = PreferenceManager.GetDefaultSharedPreferences(this);


            this.LayoutInflater.Inflate(Resource.Layout.chiusura_settimana_layout, frameLayout);

            webView = FindViewById<WebView>(Resource.Id.chiusuraWebview);
            // The interface wraps this activity and the WebView. The handlers below are attached
            // to the same instance that the page reaches as "AppHandler".
            javascriptInterface = new JavaScriptInterface(this, webView);
            webView.Settings.JavaScriptEnabled = true;
            // Both the app cache and the cache mode are turned off, so each LoadUrl fetches the
            // page again instead of showing a stored copy.
            webView.Settings.SetAppCacheEnabled(false);
            webView.SetWebChromeClient(new WebChromeClient());

            webView.Settings.CacheMode = Android.Webkit.CacheModes.NoCache;
            webView.AddJavascriptInterface(javascriptInterface, "AppHandler");
            javascriptInterface.OnWebViewClose += () =>
            {
                ViewModel.CloseViewModel();
            };
            javascriptInterface.OnOrderWebViewClose += (orderSaved) =>
            {
                // The saved flag is stored on the view model before the close, so it is already
                // set when CloseViewModel runs.
                ViewModel.SetOrderSaved(orderSaved);
                ViewModel.CloseViewModel();
            };

            javascriptInterface.OnStopLoader += () =>
            {
                // This is the only place pageLoaded becomes true, and it happens only when the
                // page asks to stop the loader. A resume before that point repeats the
                // connectivity check and the load.
                pageLoaded = true;
                ViewModel.OnLoadingEnd?.Invoke();
            };

            javascriptInterface.OnStartLoader += () =>
            {
                ViewModel.OnLoadingStart?.Invoke();
            };

            javascriptInterface.OnShowMessage += (message, messageType) =>
            {
                // Messages from the page use the default alert title and a 5-second display, with
                // both trailing alert arguments left null.
                ViewModel.OnAlertMessage?.Invoke(
                    this.GetString(Resource.String.defaultLocaleAlertTitle),
                    message,
                    messageType,
                    TimeSpan.FromSeconds(5),
                    null,
                    null
                );
            };

            javascriptInterface.OnWeekNameRetreived += (weekName) =>
            {
                ViewModel.BattezzaPartyWeekCurrentAndSync(weekName);
            };


            javascriptInterface.OnProductsRetrieved += (json) =>
            {
                // The product JSON is kept in default shared preferences under ViewModel.PRODOTTI.
                // OnResume reads it back, falling back to "{}", to build AppData for the next
                // load.
                var editor = prefs.Edit();
                editor.PutString(ViewModel.PRODOTTI, json);
                editor.Commit();
            };

            javascriptInterface.OnGoToHome += () =>
            {
                ViewModel.GoBackHome();
            };

            javascriptInterface.OnDeleteOrder += () =>
            {
                ViewModel.ConfirmRemoveOrder();
            };
        }

        // When app resumes, if there was no connection when started, it will load the homepage from ViewModel
        protected override void OnResume()
        {
            base.OnResume();
            if (!pageLoaded)
            {
                // Trigger spinner
                ViewModel.OnLoadingStart?.Invoke();

                // In background...
                var thread = new System.Threading.Tasks.Task(async delegate
                {
                    //test the network connection before proceed
                    bool connected = await ViewModel.NetworkManager.IsInternetAvailableAsync();

                    if (connected)
                    {
                        //prima dell'apertura delle pagine eseguo anche una sync in push...
                        this.RunOnUiThread(async () =>
                        {

                            var count = await EldaTia.App.Core.AppManager.Instance.SyncAllData.IsThereSomeToSyncForFastPush();

                            // When local records are waiting, they are pushed before the page
                            // opens. Otherwise only token validity is checked before loading.
                            if (count > 0)
                            {
                                await EldaTia.App.Core.AppManager.Instance.SyncAllData.FastPushForWebview();
                            }
                            else
                            {
                                await EldaTia.App.Core.AppManager.Instance.WebApiHelper.CheckTokenValidity();
                            }

                            //then laod the page
                            string jsonProdotti = prefs.GetString(ViewModel.PRODOTTI, "{}");
                            // AppData is assigned before LoadUrl, so the interface already holds
                            // it when the page starts.
                            javascriptInterface.AppData = ViewModel.getAppDataString(jsonProdotti);

                            webView.LoadUrl(ViewModel.CHIUSURA_SETTIMANA_URL);
                        });

                    }
                    else
                    {
                        //... it enables back button to act as "Back to the Homepage", then fires system dialog  
                        ViewModel.OnLoadingEnd?.Invoke();
                        ViewModel.OnAlertMessage?.Invoke(
                            this.GetString(Resource.String.defaultLocaleAlertTitle),
                            this.GetString(Resource.String.defaultLocaleNotSynchronedChiusuraSettimana),
                            LanguageKeys.MessageType.INFO,
                            TimeSpan.FromSeconds(5),
                            null,
                            null
                        );

                        //after 5 seconds of the system dialog trigger it closes and gets back to latest page
                        Timer timer = new Timer();
                        // The one-shot 5000 ms timer matches the alert's 5-second duration, so the
                        // view model closes as the alert would expire.
                        timer.Interval = 5000;
                        timer.AutoReset = false;
                        timer.Elapsed += (sender, e) =>
                        {
                            ViewModel.CloseViewModel();
                        };
                        timer.Start();
                    }
                });
                thread.Start();
            }
        }

        protected override void OnPause()
        {
            // Saves the form only if user didn't press "Salva" on web page (it would unlock datiOrdine cause close)
            if (!ViewModel.isOnDelete)
            {
                webView.LoadUrl(ViewModel.AppAutoSaveString);
            }

            base.OnPause();
        }
        public override void OnBackPressed()
        {
            // Base is not called, so the back key does not finish the activity here. Leaving
            // depends on the page answering through the interface, for example with OnWebViewClose
            // or OnGoToHome.
            webView.LoadUrl(ViewModel.AppBackString);
        }
    }
}
