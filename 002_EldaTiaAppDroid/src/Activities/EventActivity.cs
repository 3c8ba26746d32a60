/*
 * Runs the events list screen. A role check from AppManager picks one of two adapters and view
 * model collections, a different set of action buttons, and the list the table reloads from.
 * Action buttons, the filter label and toolbar menu items lead to filtering, the camera-gated QR
 * scanner, event creation and sync. The activity also reacts to view model events. Scan results
 * are held until the screen is resumed, and a dialog lists nearby events so the user can register
 * to one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace EldaTia.App.Droid.Activities
{
	[Activity(Label = "Eventi", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class EventActivity : BasePageActivity<EventsViewModel>
	{
		private ListView listView;
		private EventAdapter adapterList;
		private EventInvitedAdapter adapterInvitedList;
		private TextView filterText;
		private LinearLayout contentFilter;
		/// <summary>
		/// _isInit stops ShowSyncButton from reloading the table before the first OnResume.
		/// _needToShowAlert and _isResumed decide whether a scan result is shown at once or on the
		/// next OnResume.
		/// </summary>
		private bool _isInit, _needToShowAlert, _isResumed;
		/// <summary>
		/// Holds the latest scan result until ShowAlert displays it; a newer result overwrites an
		/// unshown older one.
		/// </summary>
		private string _title = string.Empty, _message = string.Empty, _buttonText = string.Empty;
		private LanguageKeys.MessageType _messageType;
		/// <summary>
		/// Static, so one lock is shared by every instance of this activity.
		/// </summary>
		private static object locker = new object();

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			LayoutInflater.Inflate(Resource.Layout.event_screen, frameLayout);

			titleToolbar.Text = GetString(Resource.String.event_title);
			titleToolbar.TextSize = 18.0f;
			_isInit = false;
			filterText = FindViewById<TextView>(Resource.Id.fab_filter_text);
			contentFilter = FindViewById<LinearLayout>(Resource.Id.fab_filter);
			listView = FindViewById<ListView>(Resource.Id.list_view);

			// ReloadTable and SelectActionButton repeat this check, so they use the adapter and
			// button set created here; the other adapter field stays null.
			if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
			{
				adapterList = new EventAdapter(this, ViewModel.EventsItems);
				listView.Adapter = adapterList;
				listView.ItemClick += delegate (object? sender,
				AdapterView.ItemClickEventArgs e)
				{
					ViewModel.GoToEventDetailPage(adapterList[e.Position]);
				};
			}
			else
			{
				adapterInvitedList = new EventInvitedAdapter(this, ViewModel.InvitiAdEventoItems);
				listView.Adapter = adapterInvitedList;
				listView.ItemClick += delegate (object? sender,
				AdapterView.ItemClickEventArgs e)
				{
					ViewModel.GoToEventDetailPage(adapterInvitedList[e.Position]);
				};
			}

			contentFilter.Click += delegate (object? a, EventArgs c)
			{
				clickFilterFabAction();
			};

			// Adding order fixes the positions SelectActionButton maps: 0 filter, 1 scan, and 2
			// add when it is present; setFilterFabAction relies on the filter being 0.
			addActionButton(Resource.Drawable.ic_filter, GetString(Resource.String.event_filter));
			addActionButton(Resource.Drawable.ic_scan, GetString(Resource.String.event_scan));

			if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
				addActionButton(Resource.Drawable.ic_add, GetString(Resource.String.event_add));

			initFab(bundle);
			_needToShowAlert = false;
			// These three handlers are added once per creation and removed in OnDestroy.
			ViewModel.OnSingleScanClosed += HandleSingleScanClosedAlert;
			ViewModel.OnNeedShowEventiVicinanze += ShowEventiVicinanze;
			ViewModel.OnGpsServiceDisabled += DoGpsServiceDisabled;

			// Posting back to the UI thread from a pool thread makes the location check start only
			// after OnCreate has returned.
			Task.Run(() =>
			{
				RunOnUiThread(async () =>
				{
					await ViewModel.GetPositionAndCheckEventiVicinanzeAsync();
				});
			});
		}

		protected override void OnResume()
		{
			// Subscribed only while resumed and removed in OnPause, so sync and filter changes
			// never update a paused screen.
			ViewModel.OnAppNeedToSync += ShowSyncButton;
			ViewModel.OnApplyFilter += setFilterFabAction;
			base.OnResume();
			ReloadTable();
			_isInit = true;
			_isResumed = true;
			// Brings the position 0 button and the label in line with the current filter state
			// after each return to the screen.
			setFilterFabAction();

			// Shows a scan result that arrived while the screen was paused.
			if (_needToShowAlert)
			{
				ShowAlert();
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			_isResumed = false;
			ViewModel.OnAppNeedToSync -= ShowSyncButton;
			ViewModel.OnApplyFilter -= setFilterFabAction;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			ViewModel.OnSingleScanClosed -= HandleSingleScanClosedAlert;
			ViewModel.OnNeedShowEventiVicinanze -= ShowEventiVicinanze;
			ViewModel.OnGpsServiceDisabled -= DoGpsServiceDisabled;
		}

		protected override void ToolbarNavClick(object sender, Toolbar.NavigationClickEventArgs e)
		{
			ViewModel.CloseActivity();
		}

		protected override void SelectActionButton(int position)
		{
			if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
			{
				switch (position)
				{
					case 0:
						clickFilterFabAction();
						break;

					case 1:
						GoToScannerPage();
						break;

					case 2:
						ViewModel.GoToCreateEventPage();
						break;
				}
			}
			else
			{
				// This branch has no add button, so position 2 is ignored.
				switch (position)
				{
					case 0:
						clickFilterFabAction();
						break;

					case 1:
						GoToScannerPage();
						break;
				}
			}
		}

		private void GoToScannerPage()
		{
			// Removing before adding keeps a single subscription, so repeated scan taps open the
			// scanner only once per granted permission.
			OnRequestPermissionResult -= RequestPermissionResult;
			OnRequestPermissionResult += RequestPermissionResult;
			RequestRuntimePermission(Android.Manifest.Permission.Camera, GetString(Resource.String.permission_camera), 1000);
		}

		private void RequestPermissionResult(bool success, string permission, int requestCode)
		{
			if (!success)
				Toast.MakeText(this, GetString(Resource.String.camera_alert), ToastLength.Long).Show();
			else
			{
				lock (locker)
				{
					ViewModel.GoToScannerQRPage(null);
				}
			}
		}

		private void setFilterFabAction()
		{
			int position = 0;
			// If ViewModel.IsShowingAllEvents is true, the button shows the calendar icon and the
			// label reads "show all". Otherwise it shows the filter icon and the "show current"
			// label.
			if (ViewModel.IsShowingAllEvents)
			{
				changeActionButton(position, Resource.Drawable.ic_calendar, GetString(Resource.String.event_calendar));
				filterText.Text = GetString(Resource.String.event_show_all);
			}
			else
			{
				changeActionButton(position, Resource.Drawable.ic_filter, GetString(Resource.String.event_filter));
				filterText.Text = GetString(Resource.String.event_show_current);
			}
		}

		private void clickFilterFabAction()
		{
			// The button and label follow the change through OnApplyFilter while resumed, and on
			// every OnResume.
			ViewModel.applyFilter();
		}

		private void ShowSyncButton(bool enabled)
		{
			// May be raised off the UI thread. The first enable inflates the menu, and later
			// enables only show the existing item. Disabling also reloads the table once the
			// screen is initialised.
			RunOnUiThread(() =>
			{
				if (enabled)
				{
					if (isExistItemMenu(Resource.Id.action_sync))
						showItemMenu(Resource.Id.action_sync);
					else
						createMenu(Resource.Menu.event_activity_menu);
				}
				else
				{
					hideItemMenu(Resource.Id.action_sync);
					if (_isInit)
						ReloadTable();
				}
			});
		}

		protected override void SelectItemMenu(Toolbar.MenuItemClickEventArgs e)
		{
			int id = e.Item.ItemId;
			switch (id)
			{
				case Resource.Id.action_sync:
					ViewModel.SyncPrevData(false);
					break;
			}
		}

		private void ShowEventiVicinanze(List<EventoVicinanzeModel> eventi)
		{
			// Rows are built in the order of eventi, so e.Position in the click handler indexes
			// the matching model.
			ArrayAdapter<string> adapter = new(this, Android.Resource.Layout.SimpleListItem1, eventi.Select(arg => $"{arg.Nome} - {arg.NomeAZ}").ToArray());
			// Declared before the click handler captures it and assigned after Create; the null
			// check covers a click before assignment.
			AlertDialog? dialog = null;
			var dialogView = LayoutInflater.Inflate(Resource.Layout.event_vicinanze_dialog, null);
			var messageTxt = dialogView.FindViewById<TextView>(Resource.Id.txtMessage);
			messageTxt.Text = GetString(Resource.String.event_vicinanze);
			var eventList = dialogView.FindViewById<ListView>(Resource.Id.list);
			eventList.Adapter = adapter;
			eventList.ChoiceMode = ChoiceMode.Single;
			eventList.ItemClick += delegate (object? sender, AdapterView.ItemClickEventArgs e)
			{
				dialog?.Dismiss();
				ViewModel.registraAdEventoVicinanze(eventi[e.Position]);
			};

			dialog = new AlertDialog.Builder(this).SetTitle(GetString(Resource.String.event_scegli_nome)).SetView(dialogView).Create();
			dialog.Show();
		}

		private void HandleSingleScanClosedAlert(string title, string message, LanguageKeys.MessageType messageType, string buttonText)
		{
			// The result arrives off the UI thread, often after this screen is back in front:
			// then it is shown at once, otherwise OnResume shows it.
			RunOnUiThread(() =>
			{
				_title = title;
				_message = message;
				_messageType = messageType;
				_buttonText = buttonText;
				// Always stored first, so a result that arrives while paused is still shown by
				// OnResume.
				_needToShowAlert = true;
				if (_isResumed)
					ShowAlert();
			});
		}

		private void ShowAlert()
		{
			RunOnUiThread(() =>
			{
				// Cleared before display so a later OnResume does not show the same result again.
				_needToShowAlert = false;
				// Only CUSTOM_INFO uses the stored button text; other types use the typed
				// notification without it.
				if (_messageType == LanguageKeys.MessageType.CUSTOM_INFO)
					ShowDroidDefaultNotification(_title, _message, _buttonText, null, null, null);
				else
					ShowAlertMessageNotification(_title, _message, _messageType);
			});
		}

		public override void UIUpdate()
		{
			base.UIUpdate();
			ViewModel.Refresh();
		}

		protected override void ReloadTable()
		{
			RunOnUiThread(() =>
			{
				// If rebinding fails, the error is tracked and the view model is closed instead of
				// the list being left stale.
				try
				{
					if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
					{
						adapterList.items = ViewModel.EventsItems;
						adapterList.NotifyDataSetChanged();
					}
					else
					{
						adapterInvitedList.items = ViewModel.InvitiAdEventoItems;
						adapterInvitedList.NotifyDataSetChanged();
					}
				}
				catch (System.Exception ex)
				{
					Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.ERROR);
					ViewModel.CloseViewModel();
				}
			});
		}
	}
}
