/*
 * Backs the events page, showing either local event records (when IsIncaricataOCapogruppo() is
 * false) or server-fetched invitations (when true). Activate picks the list for that role and
 * subscribes to token-validity, single-scan-timeout and, on Android, reopen-page messages; Dispose
 * removes the same subscriptions. Refresh replays any deferred participation notice, reloads the
 * list for the role and checks pending sync. A location fix triggers a nearby-events query. Nearby
 * registrations and scan timeouts post a participation record to the server and report the outcome
 * through the Action callbacks, several of which fire from background tasks.
 */
using EldaTia.App.Core.Config;
using static EldaTia.App.Core.Config.LanguageKeys;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using AnalyticsTrack.SDK.Enums;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using MvvmCross.Plugin.Messenger;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class EventsViewModel : JustLocationViewModelBase
    {
        #region Public Properties & Variables       

        public Action OnApplyFilter;

        /// <summary>
        /// Arguments are title, message, message type and button text; the button text is empty
        /// when echoing a scan result and "Ok" for the no-internet notice.
        /// </summary>
        public Action<string, string, MessageType, string> OnSingleScanClosed;

        /// <summary>
        /// Receives the nearby-events list only when it is non-empty, invoked on the main thread.
        /// </summary>
        public Action<List<EventoVicinanzeModel>> OnNeedShowEventiVicinanze;

        /// <summary>
        /// Activate assigns only one of EventsItems and InvitiAdEventoItems, matching the role, so
        /// the other can stay null.
        /// </summary>
        public List<EventItem> EventsItems { get; private set; }
        public List<InvitiAdEventoModel> InvitiAdEventoItems { get; private set; }
        /// <summary>
        /// True keeps every item; false keeps only items dated within the last month. Activate
        /// resets it to true and applyFilter toggles it.
        /// </summary>
        public bool IsShowingAllEvents { get; set; }

        public IWebApiConfigurations WebApiConfigurations { get; }
        /// <summary>
        /// Read from the "Home" configuration on each access; null when that entry or its hotel is
        /// missing.
        /// </summary>
        private DefaultHotelModel EventiDefaultHotel => WebApiConfigurations.GetValue<HomeDataModel>("Home")?.DefaultHotel;

        #endregion

        #region Private Variables

        /// <summary>
        /// Holds a notice produced while no OnDefaultMessage listener was attached; Refresh shows
        /// it and clears it.
        /// </summary>
        private PartecipationSentStatus _partecipationSentStatus;
        /// <summary>
        /// Set before opening the scanner so LoadInvitiAdEvento skips its "no invitations" alert;
        /// Activate clears it.
        /// </summary>
        private bool _isNavigationActive;
        private MvxSubscriptionToken _tokenSingleScanTimeout;
        private MvxSubscriptionToken _tokenReopenEventPage;

        #endregion

        #region Constructor

        public EventsViewModel(IWebApiConfigurations iWebApiConfigurations)
        {
            WebApiConfigurations = iWebApiConfigurations;
        }

        #endregion

        #region Override Methods

        public override void Activate()
        {
            base.Activate();

            // Paired with the removal in Dispose so the shared WebApiHelper does not keep calling
            // this instance.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;

            _partecipationSentStatus = null;
            _isNavigationActive = false;

            if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
            {
                EventsItems = new List<EventItem>();
            }
            else
            {
                InvitiAdEventoItems = new List<InvitiAdEventoModel>();
            }
            // The handler starts HandleSendAutobeepToServer on a thread-pool task without awaiting
            // it, so the callbacks it raises run off the main thread.
            _tokenSingleScanTimeout = MessengerInstance.Subscribe<SingleScanTimeout>(
                (parameters) =>
                {
                    Task.Run(async () =>
                    {
                        await HandleSendAutobeepToServer(parameters);
                    });
                }
            );

            // Subscribed only on Android; Dispose unsubscribes under the same platform check.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                _tokenReopenEventPage = MessengerInstance.Subscribe<ReopenEventPage>(
                    (parameters) =>
                    {
                        GoToEventDetailPage(parameters.CosAzi, parameters.CodEvento);
                    }
                );
            }

            IsShowingAllEvents = true;
        }

        public override void Refresh()
        {
            base.Refresh();

            // Replays a notice stored by NotifyPartecipationSentStatus while the view had no
            // listener.
            if (_partecipationSentStatus != null && _partecipationSentStatus.ReNotifyUser)
            {
                OnDefaultMessage?.Invoke(_partecipationSentStatus.Title, _partecipationSentStatus.Message, TextSource.GetText("Ok"));
                _partecipationSentStatus = null;
            }

            if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
            {
                LoadEvents();
            }
            else
            {
                // Not awaited, so IsThereSomeToSync below can run before the invitations arrive.
                Task.Run(async () =>
                {
                    await LoadInvitiAdEvento();
                });
            }

            IsThereSomeToSync();
        }

        public override void Dispose()
        {
            base.Dispose();

            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;

            if (_tokenSingleScanTimeout != null)
                MessengerInstance.Unsubscribe<SingleScanTimeout>(_tokenSingleScanTimeout);

            if (DeviceInfo.Platform == DevicePlatform.Android)
                MessengerInstance.Unsubscribe<ReopenEventPage>(_tokenReopenEventPage);
        }

        #endregion

        #region Public Methods

        public async Task GetPositionAndCheckEventiVicinanzeAsync()
        {
            // The location lookup runs on the main thread; nearby events are checked in
            // DoLocationSuccess once a position is delivered.
            await InvokeOnMainThreadAsync(
               async () =>
               {
                   await GetCurrentLocationWithCheckGpsAsync();
               }
           );
        }

        protected override void DoLocationSuccess(object sender, Location e)
        {
            base.DoLocationSuccess(sender, e);
            CheckEventiVicinanze(e);
        }

        private void CheckEventiVicinanze(Location position)
        {
            // A cold task started explicitly; with an async lambda it counts as finished at its
            // first await. WebApiHelper is pointed at the ServerAPI service before each call
            // because it is a shared instance.
            new Task(async () =>
            {
                AppManager.Instance.WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
                // Latitude and longitude are converted from double to decimal for the API.
                var eventiVicinanze = await AppManager.Instance.WebApiHelper.GetEventiVicinanze(Convert.ToDecimal(position.Latitude), Convert.ToDecimal(position.Longitude));
                if (eventiVicinanze.Count > 0)
                {
                    InvokeOnMainThread(
                        () =>
                        {
                            OnNeedShowEventiVicinanze?.Invoke(eventiVicinanze);
                        }
                    );
                }
            }).Start();
        }

        /// <summary>
        /// Builds a participation record for the current user. BARCODE_LETTO joins the upper-cased
        /// company code and the event code with ";", e.g. "ab1" and event code G give "AB1;G".
        /// </summary>
        public void registraAdEventoVicinanze(EventoVicinanzeModel evento)
        {
            EventoPartecipanti evp = new EventoPartecipanti();
            evp.COD_AZI = AppManager.Instance.SyncPropertiesJust.CodAzienda.ToUpper();
            evp.COD_EVENTO = evento.CodiceEvento;
            evp.BARCODE_LETTO = AppManager.Instance.SyncPropertiesJust.CodAzienda.ToUpper() + ";" + evento.CodiceEvento.ToString();
            evp.COD_INC = AppManager.Instance.SyncPropertiesJust.CodIncaricata.ToUpper();
            evp.NOME = AppManager.Instance.SyncPropertiesJust.Name;
            evp.CREATO_IL = DateTime.Now;
            // If reading CurrentLocation throws, coordinates fall back to 0 and REGISTRATION_TYPE
            // is left unset.
            try
            {
                evp.ULTIMA_LATITUDINE = CurrentLocation.Latitude;
                evp.ULTIMA_LONGITUDINE = CurrentLocation.Longitude;
                evp.REGISTRATION_TYPE = "GEO";
            }
            catch (Exception)
            {
                evp.ULTIMA_LATITUDINE = 0;
                evp.ULTIMA_LONGITUDINE = 0;
            }

            // The record is stored locally whatever the outcome; SINCRONIZZATO_IL is set only on
            // 200 OK, so records the server did not accept keep it unset.
            new Task(async () =>
            {
                var result = await AppManager.Instance.WebApiHelper.PostSaveAutoBeep(evp);

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    NotifyPartecipationSentStatus(TextSource.GetText("SuccessoRegistrazione"), TextSource.GetText("AutoBeepSyncSuccess"));

                    evp.SINCRONIZZATO_IL = DateTime.Now;
                }
                else
                {
                    NotifyPartecipationSentStatus(TextSource.GetText("Info"), TextSource.GetText("AutoBeepSyncError"));
                }
                DBRepository.DBEventoPartecipantiRepo.SaveItem(evp);
            }).Start();
        }

        /// <summary>
        /// Toggles the filter, then Refresh reloads using the new value. For invitations the load
        /// runs asynchronously, so OnLoadingEnd can fire before the list is ready.
        /// </summary>
        public void applyFilter()
        {
            OnLoadingStart?.Invoke();
            IsShowingAllEvents = !IsShowingAllEvents;
            OnApplyFilter?.Invoke();
            Refresh();
            if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
            {
                OnSyncEnd?.Invoke();
            }

            OnLoadingEnd?.Invoke();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the message at once when a view listens, otherwise keeps it for the next Refresh;
        /// a later call overwrites an earlier pending one.
        /// </summary>
        private void NotifyPartecipationSentStatus(string title, string message)
        {
            if (OnDefaultMessage != null)
            {
                OnDefaultMessage(title, message, TextSource.GetText("Ok"));
            }
            else
            {
                _partecipationSentStatus = new PartecipationSentStatus()
                {
                    ReNotifyUser = true,
                    Title = title,
                    Message = message
                };
            }
        }

        /// <summary>
        /// Reads active events from the local database and applies the date filter. If the read
        /// throws, the error is tracked and the page gets an empty list.
        /// </summary>
        private void LoadEvents()
        {
            List<EventItem> eventList = null;

            try
            {
                if (IsShowingAllEvents)
                {
                    eventList = DBRepository.DBEventoRepo.GetActiveItemsList().ToList();
                }
                else
                {
                    // With now at 15 March, only events whose DATA is after 15 February are kept.
                    DateTime lastMonth = DateTime.Now.AddMonths(-1);
                    eventList = DBRepository.DBEventoRepo.GetActiveItemsList()
                        .Where(arg => arg.DATA > lastMonth)
                        .ToList();
                }
            }
            catch (Exception ex)
            {
                Analytics.Track(
                   ex.Message,
                   GetType().Name + " Funzione Refresh -> try to get eventList",
                   ex.StackTrace,
                   AnalyticsLevels.EXCEPTION
                );
            }

            // Events held at the configured default hotel get their LUOGO replaced by the
            // localized default-hotel text; "ZZZZZ" is the code compared against when no default
            // hotel is configured.
            eventList?.Where(x => x.COD_HOTEL == (EventiDefaultHotel?.CodHotel ?? "ZZZZZ")).ToList().ForEach(x =>
            {
                x.LUOGO = AppResources.EventDetailEditViewModel_DefaultHotelDescription;
            });

            if (eventList != null)
            {
                EventsItems = eventList;
            }
            else
            {
                EventsItems = new List<EventItem>();
            }
            OnSyncEnd?.Invoke();
        }
        /// <summary>
        /// Fetches invitations under the loading indicator; a non-empty Item2 is an error text,
        /// which is shown before returning without touching the current list.
        /// </summary>
        private async Task LoadInvitiAdEvento()
        {
            var result = await AttachLoading(() =>
            {
                return AppManager.Instance.SyncAllData.GetInvitiAdEvento();
            });


            if (!string.IsNullOrEmpty(result.Item2))
            {
                OnAlertMessage?.Invoke(
                    TextSource.GetText("Info"),
                    result.Item2,
                    MessageType.Error
                );
                OnSyncEnd?.Invoke();
                return;
            }

            List<InvitiAdEventoModel> inviti = new List<InvitiAdEventoModel>();

            try
            {
                if (IsShowingAllEvents)
                {
                    // The full list is sorted by DATA_EVENTO, while the last-month list is
                    // filtered and sorted by DATA.
                    inviti = result.Item1.OrderByDescending(p => p.DATA_EVENTO).ToList();
                }
                else
                {
                    DateTime lastMonth = DateTime.Now.AddMonths(-1);
                    inviti = result.Item1
                        .Where(arg => arg.DATA > lastMonth)
                        .OrderByDescending(p => p.DATA)
                        .ToList();
                }
            }
            catch (Exception ex)
            {
                Analytics.Track(
                   ex.Message,
                   GetType().Name + " Funzione Refresh -> try to get invitiAdEventoList",
                   ex.StackTrace,
                   AnalyticsLevels.EXCEPTION
                );
            }

            if (inviti != null)
            {
                InvitiAdEventoItems = inviti;
            }
            else
            {
                InvitiAdEventoItems = new List<InvitiAdEventoModel>();
            }

            // An empty result raises an info alert, unless navigation to the scanner is active.
            if (InvitiAdEventoItems == null || InvitiAdEventoItems.Count == 0)
            {
                InvitiAdEventoItems = new List<InvitiAdEventoModel>();
                if (!_isNavigationActive)
                {
                    OnAlertMessage?.Invoke(
                    TextSource.GetText("Info"),
                    TextSource.GetText("NessunInvitoAdEvento"),
                    MessageType.Info
                    );
                }
            }
            OnSyncEnd?.Invoke();
        }

        /// <summary>
        /// Shows the scan outcome to the view first. Only on Success with internet and a valid
        /// company and event code does it post the locally stored participation record, marked
        /// "QRE", to the server.
        /// </summary>
        private async Task HandleSendAutobeepToServer(SingleScanTimeout parameters)
        {
            if (parameters != null)
            {
                string CodAzi = parameters.CodAzi;

                // A missing event code becomes Guid.Empty, which leads to the error notice below.
                Guid CodEvento = parameters.CodEvento.HasValue ? parameters.CodEvento.Value : Guid.Empty;

                var title = parameters.Title != null && !string.IsNullOrEmpty(parameters.Title) ? parameters.Title : string.Empty;
                var message = parameters.Message != null && !string.IsNullOrEmpty(parameters.Message) ? parameters.Message : string.Empty;

                OnSingleScanClosed?.Invoke(
                    title,
                    message,
                    parameters.MessageType,
                    string.Empty
                );

                if (parameters.MessageType == MessageType.Success)
                {
                    if (await NetworkManager.IsInternetAvailableAsync())
                    {
                        if (CodEvento != Guid.Empty && !string.IsNullOrEmpty(CodAzi))
                        {
                            var evp = DBRepository.DBEventoPartecipantiRepo.GetItem(CodAzi, CodEvento, AppManager.Instance.SyncPropertiesJust.CodIncaricata);
                            evp.REGISTRATION_TYPE = "QRE";
                            var result = await AttachLoading(() =>
                            {
                                return AppManager.Instance.WebApiHelper.PostSaveAutoBeep(evp);
                            });
                            // A non-empty response body counts as failure; an empty body counts as
                            // success, after which the record and event are marked synced locally
                            // and the list and sync status are refreshed.
                            if (!string.IsNullOrEmpty(result.Content))
                            {
                                NotifyPartecipationSentStatus(TextSource.GetText("Info"), TextSource.GetText("AutoBeepSyncError"));
                            }
                            else
                            {
                                DBRepository.DBEventoPartecipantiRepo.UpdateSyncDateTimeItem(evp);
                                DBRepository.DBEventoRepo.UpdateCustomIsSyncItem(CodAzi, CodEvento, true);
                                LoadEvents();
                                IsThereSomeToSync();
                                NotifyPartecipationSentStatus(TextSource.GetText("SuccessoRegistrazione"), TextSource.GetText("AutoBeepSyncSuccess"));
                            }
                        }
                        else
                        {
                            NotifyPartecipationSentStatus(TextSource.GetText("Info"), TextSource.GetText("AutoBeepSyncError"));
                        }
                    }
                    else
                    {
                        // Offline case: reuses OnSingleScanClosed with a warning, MessageType.NULL
                        // and an "Ok" button.
                        OnSingleScanClosed?.Invoke(
                            TextSource.GetText("Attenzione"),
                            TextSource.GetText("CheckInternetConnectionEventAutoBeep"),
                            MessageType.NULL,
                            TextSource.GetText("Ok")
                        );
                    }
                }
            }
        }

        /// <summary>
        /// All three overloads open EventDetailViewModel; this one and the EventItem one pass
        /// company and event codes, the invitation one passes the whole model.
        /// </summary>
        public void GoToEventDetailPage(string COD_AZI, Guid? COD_EVENTO)
        {
            EventDetailViewModel.Param param = new EventDetailViewModel.Param();
            param._codAzi = COD_AZI;
            param._codEvento = COD_EVENTO;

            ShowViewModel<EventDetailViewModel, EventDetailViewModel.Param>(param);
        }
        public void GoToEventDetailPage(EventItem item)
        {
            EventDetailViewModel.Param param = new EventDetailViewModel.Param();
            param._codAzi = item.COD_AZI;
            param._codEvento = item.COD_EVENTO;

            ShowViewModel<EventDetailViewModel, EventDetailViewModel.Param>(param);
        }

        public void GoToEventDetailPage(InvitiAdEventoModel item)
        {
            EventDetailViewModel.Param param = new EventDetailViewModel.Param();
            param.InvitiAdEventoItem = item;

            ShowViewModel<EventDetailViewModel, EventDetailViewModel.Param>(param);
        }

        public void GoToCreateEventPage()
        {
            // Opens the create page in NEW mode only when IsIncaricataOCapogruppo() is false;
            // otherwise it does nothing.
            if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
            {
                EventDetailEditViewModel.Params param = new EventDetailEditViewModel.Params(null, Guid.Empty, StaticConf.EntityEditPageMode.NEW);

                ShowViewModel<EventDetailEditViewModel, EventDetailEditViewModel.Params>(param);
            }
        }

        public void GoToScannerQRPage(EventItem item)
        {
            // Suppresses the empty-invitations alert until Activate clears the flag.
            _isNavigationActive = true;
            // A null item yields an empty company code and an empty Guid; a non-null item must
            // have COD_EVENTO set, since .Value is read.
            ScannerQRViewModel.Param param = new ScannerQRViewModel.Param(item != null ? item.COD_AZI : string.Empty, item != null ? item.COD_EVENTO.Value : default, StaticConf.ScanQRMode.SINGLE, null, 0);

            ShowViewModel<ScannerQRViewModel, ScannerQRViewModel.Param>(param);
        }

        #endregion
    }

    #region Extra Classes

    /// <summary>
    /// Deferred notice that Refresh shows when ReNotifyUser is true.
    /// </summary>
    internal class PartecipationSentStatus
    {
        public bool ReNotifyUser { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }

    #endregion
}
