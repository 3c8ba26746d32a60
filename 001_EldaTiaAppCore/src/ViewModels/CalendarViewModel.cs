/*
 * Backs a web view that shows the server calendar page. It supplies the page URL and request
 * headers that carry device details and the bearer token, and it holds JavaScript snippets the
 * view can run in the page. While active, every RefreshCalendar message is passed on to
 * OnRefreshRequested. A new appointment starts with GoToChooseClientePage, which subscribes once
 * to ChooseClienteMessage and opens the client chooser. The handler then opens the new-appointment
 * page with the chosen client's id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Repositories;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using static EldaTia.App.Core.Localization.AppResources;

namespace EldaTia.App.Core.ViewModels
{
    public class CalendarViewModel : WebViewBaseViewModel
    {
        /// <summary>
        /// Kept from Activate so that Dispose can unsubscribe. It stays null if Activate never ran.
        /// </summary>
        private MvxSubscriptionToken _tokenRefreshCalendar;

        /// <summary>
        /// Callbacks set by the view. Every call goes through ?.Invoke, so leaving one unset is
        /// harmless.
        /// </summary>
        public Action OnGetButtonsVisibility;
        public Action OnRefreshRequested;

        /// <summary>
        /// Token for the pending client-choice subscription. Each call to GoToChooseClientePage
        /// replaces it, and holding it keeps the subscription alive.
        /// </summary>
        MvxSubscriptionToken        chooseClienteMessageToken;

        void handleChooseCliente(ChooseClienteMessage clienteMessage)
        {
            GoToNewAppuntamentoPage(clienteMessage.Cliente);
        }

        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        public string AppRefreshDataString = "javascript:window.appRefreshData()";

        public string AppChangeSchedulerViewString = "javascript:window.changeSchedulerView(@viewType)";

        public readonly string CALENDAR_URL = StaticConf.SyncServiceNames.ServerCalendarPage;


        public CalendarViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            this.SyncPropertiesJust = iSyncPropertiesJust;
            // Links to external sites open inside this web view rather than outside it.
            this.OpenExternalLinkInWebView = true;
        }

        public override void Activate()
        {
            base.Activate();

            // The message content is ignored. Each message only triggers the view's refresh
            // callback.
            _tokenRefreshCalendar = MessengerInstance.Subscribe<RefreshCalendar>(obj => OnRefreshRequested?.Invoke());
        }

        public override void Dispose()
        {
            base.Dispose();
            
            // Guards the case where Dispose runs without Activate ever having subscribed.
            if (_tokenRefreshCalendar != null)
            {
                MessengerInstance.Unsubscribe<RefreshCalendar>(_tokenRefreshCalendar);
            }
        }

        public override string GetAppDataString()
        {
            // The calendar page gets no app data string. Identity and token travel in the headers
            // from GetHeaders instead.
            return "";
        }

        public override Dictionary<string, string> GetHeaders()
        {
            // Built anew on each call, so the headers always carry the current token and app
            // version. An empty token still produces "Bearer ".
            return new Dictionary<string, string>
            {
                { "aj-appversion", AppManager.Instance.JustUserPreferences.CurrentAppVersion },
                { "aj-devid", AppManager.Instance.SyncPropertiesJust.DeviceIDServer },
                { "aj-devidiom", Microsoft.Maui.Devices.DeviceInfo.Idiom.ToString() },
                { "aj-devmanuf", Microsoft.Maui.Devices.DeviceInfo.Manufacturer },
                { "aj-devmodel", Microsoft.Maui.Devices.DeviceInfo.Model },
                { "aj-devplatform", Microsoft.Maui.Devices.DeviceInfo.Platform.ToString() },
                { "aj-devversion", Microsoft.Maui.Devices.DeviceInfo.VersionString },
                { "aj-user", AppManager.Instance.JustUserPreferences.Username },
                { "Authorization", $"Bearer {AppManager.Instance.JustUserPreferences.AccessToken}" }
            };
        }

        public override string GetWebViewUrl()
        {
            return CALENDAR_URL;
        }

        private void GoToNewAppuntamentoPage(Cliente cliente)
        {
            // cliente?.Id gives a null id when the message carries no client. The page then opens
            // in NEW mode without one.
            var param = new CreateEditAppuntamentoViewModel.Params(cliente?.Id, null, Guid.Empty, StaticConf.EntityEditPageMode.NEW, false, null);
            ShowViewModel<CreateEditAppuntamentoViewModel, CreateEditAppuntamentoViewModel.Params>(param);
        }

        public void GoToChooseClientePage(bool closeOnSelect = false)
        {
            // Drops any earlier pending subscription, so opening the chooser twice does not end up
            // creating two appointments from one selection.
            if (chooseClienteMessageToken != null)
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            chooseClienteMessageToken = MessengerInstance.Subscribe<ChooseClienteMessage>((p) =>
            {
                this.handleChooseCliente(p);
                // One-shot: the subscription removes itself after the first choice is handled.
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            });
           
            var param = new ChooseClienteViewModel.Param(CalendarViewModel_NuovoAppuntamento, CalendarViewModel_ClienteRiferimento, CalendarViewModel_CercaTraClienti, "", closeOnSelect,
                false)
            {
                PreloadList = true,
                ShowNoClient = true
            };

            ShowViewModel<ChooseClienteViewModel, ChooseClienteViewModel.Param>(param);
        }

        public override void Refresh()
        {
            base.Refresh();
            // The visibility callback is started as a separate task after the base refresh.
            // Refresh does not wait for it.
            new Task(() => OnGetButtonsVisibility?.Invoke()).Start();
        }

        public void GoToAppuntamentiDetailPage(string appointmentID)
        {
            // new Guid throws if appointmentID is null or not in a valid Guid format.
            AppuntamentoDetailViewModel.Param param = new AppuntamentoDetailViewModel.Param(new Guid(appointmentID));
            ShowViewModel<AppuntamentoDetailViewModel, AppuntamentoDetailViewModel.Param>(param);
        }
    }
}
