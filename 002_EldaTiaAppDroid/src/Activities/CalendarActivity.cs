/*
 * Shows the calendar in a web view, in portrait only. The user switches scheduler views from a
 * toolbar menu, which loads a script string from the view model with its @viewType placeholder
 * replaced. One speed-dial entry opens client selection for a new appointment. The view model's
 * refresh request reloads calendar data inside the page, and the page's edit-appointment callback
 * opens the appointment detail. The FAB entry is added before initFab so the adapter is built with
 * it.
 */
using System;

using Android.App;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using Android.Graphics;
using Android.Content.PM;
using Android.Content;
using Android.Webkit;
using AndroidX.AppCompat.Widget;
using Android.Database.Sqlite;

using MvvmCross.Platforms.Android.Views.Fragments;
using Android.Views;
using AnalyticsTrack.SDK.Enums;
using EldaTia.App.Core.Utilities;
using Android.Net.Wifi;
using Newtonsoft.Json.Linq;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// Declaring these configuration changes stops rotation or keyboard changes from recreating the
    /// activity, and with it the web view's loaded page.
    /// </summary>
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class CalendarActivity : JustWrapperWebViewActivity<CalendarViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            titleToolbar.Text = GetString(Resource.String.first_page_1);

            addActionButton(Resource.Drawable.ic_add, GetString(Resource.String.fab_calendar_add));
            initFab(savedInstanceState);

            HandleEvents();
            HandleJSEvents();

            toolbar.InflateMenu(Resource.Menu.scheduler_menu);
            toolbar.MenuItemClick += delegate (object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
            {
                ChangeViewCalendar(e.Item.ItemId);
            };
        }

        void ChangeViewCalendar(int itemId)
        {
            switch (itemId)
            {
                case Resource.Id.toolbar_scheduler_6:  //menuWeek
                     webView.LoadUrl(ViewModel.AppChangeSchedulerViewString.Replace("@viewType", "'Week'"));
                     break;
                case Resource.Id.toolbar_scheduler_1:   //menuDay
                     webView.LoadUrl(ViewModel.AppChangeSchedulerViewString.Replace("@viewType", "'Day'"));
                     break;
                case Resource.Id.toolbar_scheduler_7:   //menuWorkWeek
                     webView.LoadUrl(ViewModel.AppChangeSchedulerViewString.Replace("@viewType", "'WorkWeek'"));
                     break;
                case Resource.Id.toolbar_scheduler_3:   //menuMonth
                     webView.LoadUrl(ViewModel.AppChangeSchedulerViewString.Replace("@viewType", "'Month'"));
                     break;
                case Resource.Id.toolbar_scheduler_2:   //menuAgenda
                     webView.LoadUrl(ViewModel.AppChangeSchedulerViewString.Replace("@viewType", "'Agenda'"));
                     break;
            }
        }

        void HandleEvents()
        {
            ViewModel.OnRefreshRequested += CallCalendarRefresh;
        }

        void CallCalendarRefresh()
        {
            // Runs the view model's refresh script inside the already loaded page.
            webView.LoadUrl(ViewModel.AppRefreshDataString);
        }

        void HandleJSEvents()
        {
            // Called from the page's JavaScript with the id of the appointment to edit.
            javascriptInterface.OnEditAppointment += (string appointmentID) =>
            {
                ViewModel.GoToAppuntamentiDetailPage(appointmentID);
            };
        }

        /// <summary>
        /// Position 0 is the single entry added in OnCreate. It opens the client chooser with false
        /// as its argument.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            //0 inserimento evento in agenda

            if (position == 0)
                ViewModel.GoToChooseClientePage(false);
        }

    }
}
