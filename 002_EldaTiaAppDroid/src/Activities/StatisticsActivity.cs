/*
 * Hosts a statistics web page in a WebView and connects it to the app through a JavaScript object
 * registered as "AppHandler". Events raised by the page (close, start and stop loading, show a
 * message) are turned into view model calls. The page is loaded on resume until it reports it has
 * finished loading: with internet, pending data is pushed first or the token is checked, then the
 * app data is given to the bridge and the URL is loaded; without internet an error is shown and
 * the page closes after five seconds.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using AndroidX.Preference;
using Java.Lang;
using Android.Content.PM;
using AppCore = EldaTia.App.Core;

namespace EldaTia.App.Droid.Activities
{
	[Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class StatisticsActivity : BaseSimpleActivity<StatisticsViewModel>
	{
		ISharedPreferences prefs;
		JavaScriptInterface javascriptInterface;
		WebView webView;
		/// <summary>
		/// Set only when the page signals OnStopLoader; until then every OnResume starts the load
		/// again.
		/// </summary>
		bool pageLoaded;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			frameTestataTopLayout.Visibility = ViewStates.Gone;
			LayoutInflater.Inflate(Resource.Layout.webview_layout, frameLayout);
			prefs = PreferenceManager.GetDefaultSharedPreferences(this);
			webView = FindViewById<WebView>(Resource.Id.webview);
			javascriptInterface = new JavaScriptInterface(this, webView);

			// JavaScript must be on for the bridge to work; app cache and HTTP cache are off so
			// the statistics are fetched fresh on each load.
			webView.Settings.JavaScriptEnabled = true;
			webView.Settings.SetAppCacheEnabled(false);
			webView.SetWebChromeClient(new WebChromeClient());
			webView.Settings.CacheMode = Android.Webkit.CacheModes.NoCache;
			webView.AddJavascriptInterface(javascriptInterface, "AppHandler");
			webView.Settings.BuiltInZoomControls = true;
			// Pinch zoom stays available while the on-screen zoom buttons are hidden.
			webView.Settings.DisplayZoomControls = false;

			javascriptInterface.OnWebViewClose += () =>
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

			javascriptInterface.OnShowMessage += (message, messageType) =>
			{
				// Page messages are shown under the statistics title for a five-second duration.
				ViewModel.OnAlertMessage?.Invoke(GetString(Resource.String.myprofile_giftcard_statistic), message, messageType, new TimeSpan(0, 0, 5));
			};
		}

		protected override void OnResume()
		{
			base.OnResume();

			// The loading indicator starts here and is ended either by the page through
			// OnStopLoader or by the offline branch.
			if (!pageLoaded)
			{
				ViewModel.OnLoadingStart?.Invoke();

				var loadPageTask = new System.Threading.Tasks.Task(async () =>
				{
					bool isInternetAvaible = await ViewModel.NetworkManager.IsInternetAvailableAsync();
					if (isInternetAvaible)
					{
						// The sync calls and LoadUrl run inside RunOnUiThread because the WebView
						// may only be used on the UI thread.
						RunOnUiThread(async () =>
						{
							// When items are waiting to sync they are pushed first so the page
							// sees current data; otherwise only the token is checked before the
							// page uses it.
							int itemToSync = await AppCore.AppManager.Instance.SyncAllData.IsThereSomeToSyncForFastPush();
							if (itemToSync > 0)
							{
								await AppCore.AppManager.Instance.SyncAllData.FastPushForWebview();
							}
							else
							{
								await AppCore.AppManager.Instance.WebApiHelper.CheckTokenValidity();
							}

							// AppData must be set before LoadUrl so the data is already on the
							// bridge when the page asks for it.
							javascriptInterface.AppData = ViewModel.getAppDataString();
							webView.LoadUrl(ViewModel.STATISTICS_URL);
						});
					}
					else
					{
						ViewModel.OnLoadingEnd?.Invoke();
						ViewModel.OnAlertMessage?.Invoke(GetString(Resource.String.myprofile_giftcard_statistic), GetString(Resource.String.myprofile_giftcard_statistic_no_internet), LanguageKeys.MessageType.Ko, new TimeSpan(0, 0, 5));
						// A one-shot 5000 ms timer (AutoReset false) matches the five-second
						// alert, then disposes itself and closes the page.
						var closeTimer = new System.Timers.Timer();
						closeTimer.Interval = 5000;
						closeTimer.AutoReset = false;
						closeTimer.Elapsed += (sender, e) =>
						{
							closeTimer.Dispose();
							ViewModel.CloseViewModel();
						};
						closeTimer.Start();
					}
				});

				loadPageTask.Start();
			}
		}

		/// <summary>
		/// Back is handed to the page by loading AppBackString; base is not called, so the activity
		/// closes only when the page raises OnWebViewClose.
		/// </summary>
		public override void OnBackPressed()
		{
			webView.LoadUrl(ViewModel.AppBackString);
		}
	}
}
