/*
 * Hosts a web page from ViewModel.TRATTE_URL in a WebView and links it to the app through a
 * JavaScriptInterface registered as "AppHandler". The page's callbacks can close the view model,
 * start or stop the loader, and show timed alerts. On each resume, until the page reports that
 * loading has stopped, the activity checks for internet access. When access is available, it
 * pushes pending sync items (or otherwise checks token validity), hands app data to the bridge,
 * and then loads the page. Without access it shows a warning and closes. Back presses are
 * forwarded to the page instead of closing the activity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using EldaTia.App.Droid.Src.Utilities;
using AndroidX.Preference;
using Java.Interop;
using Java.Lang;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Views;
using Newtonsoft.Json;
using System;
using System.Data.Common;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;

namespace EldaTia.App.Droid.Activities
{
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden)]
	public class TratteActivity : BaseSimpleActivity<TratteViewModel>
	{
		ISharedPreferences prefs;
		/// <summary>
		/// Only OnStopLoader sets this to true, and until it does, every OnResume repeats the
		/// connectivity check and the page load.
		/// </summary>
		bool pageLoaded = false;

		JavaScriptInterface javascriptInterface;
		private WebView webView;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The top header frame is hidden for this screen.
			frameTestataTopLayout.Visibility = ViewStates.Gone;
            LayoutInflater.Inflate(Resource.Layout.tratte_activity, frameLayout);

			prefs = PreferenceManager.GetDefaultSharedPreferences(this);

			webView = FindViewById<WebView>(Resource.Id.webView);
			javascriptInterface = new JavaScriptInterface(this, webView);
			webView.Settings.JavaScriptEnabled = true;
			webView.Settings.SetAppCacheEnabled(false);
			webView.SetWebChromeClient(new WebChromeClient());
			webView.Settings.CacheMode = CacheModes.NoCache;
			webView.AddJavascriptInterface(javascriptInterface, "AppHandler");
			webView.Settings.BuiltInZoomControls = true;
			// hide the zoom controls but keep the zoom capability
			webView.Settings.DisplayZoomControls = false;

			javascriptInterface.OnWebViewClose += () => {
				ViewModel.CloseViewModel();
			};

			// The page reports that it has finished loading, which stops later resumes from
			// reloading it.
			javascriptInterface.OnStopLoader += () => {
				pageLoaded = true;
				ViewModel.OnLoadingEnd?.Invoke();
			};

			javascriptInterface.OnStartLoader += () =>
			{
				ViewModel.OnLoadingStart?.Invoke();
			};

			javascriptInterface.OnShowMessage += (message, type) => {
				// Page messages appear for 5 seconds under the "information" title.
				ViewModel.OnAlertMessage?.Invoke(GetString(Resource.String.information), message, type, new TimeSpan(0, 0, 5), null, null);
            };
        }

        protected override void OnResume()
		{
			base.OnResume();


			if (!pageLoaded)
			{
				ViewModel.OnLoadingStart?.Invoke();

				// The connectivity await runs inside a task so OnResume is not held, and the web
				// steps return to the UI thread.
				Task t = new Task(async () =>
				{
					bool InternetAvailable = await ViewModel.NetworkManager.IsInternetAvailableAsync();

					if (InternetAvailable)
					{
						RunOnUiThread(async () =>
						{
							// When any items need a fast push, for example 2 pending ones,
							// FastPushForWebview runs before the load; when there are none, only
							// token validity is checked.
							int itemsToSync = await AppManager.Instance.SyncAllData.IsThereSomeToSyncForFastPush();
							if (itemsToSync > 0)
							{
								await AppManager.Instance.SyncAllData.FastPushForWebview();
                            }
							else
							{
								await AppManager.Instance.WebApiHelper.CheckTokenValidity();
							}

                            // AppData is assigned before LoadUrl so the bridge already holds it
                            // when the page loads.
                            javascriptInterface.AppData = ViewModel.getAppDataString();
							webView.LoadUrl(ViewModel.TRATTE_URL);
						});
					}
					else
					{
						// Loading is ended first so the indicator does not stay over the warning.
						ViewModel.OnLoadingEnd?.Invoke();

						ViewModel.OnAlertMessage?.Invoke(GetString(Resource.String.warning), GetString(Resource.String.internet_not_available), LanguageKeys.MessageType.Warning, new TimeSpan(0, 0, 5), null, null);
						// With no connection the screen closes itself 5000 ms after the 5-second
						// warning; the timer fires once and is then disposed.
						var aTimer = new System.Timers.Timer();
						aTimer.Interval = 5000;
						aTimer.AutoReset = false;
						// The timer disposes itself in its own Elapsed handler, and the close is
						// posted to the UI thread.
						aTimer.Elapsed += (sender, e) => { aTimer.Dispose(); RunOnUiThread(() => ViewModel.CloseViewModel()); };
						aTimer.Start();
					}
				});

				t.Start();
			}
		}

		public override void OnBackPressed()
		{
			// Back is forwarded to the page as AppBackString, and base.OnBackPressed is not
			// called, so closing depends on the page raising OnWebViewClose.
			webView.LoadUrl(ViewModel.AppBackString);
		}
	}
}
