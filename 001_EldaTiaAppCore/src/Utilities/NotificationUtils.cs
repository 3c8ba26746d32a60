/*
 * Routes a tapped push notification to a screen in the app. HandleNotificationAction stores the
 * caller's message and web-view callbacks in fields, then switches on the action type. Plain URLs
 * go to the caller's web view, and so do URLs with the access token added. Internal pages open
 * WebViewModel with device and auth headers. Path-style actions are split on '/' and dispatched by
 * their second segment. Each segment handler either opens a list screen or, when a third segment
 * carries an id, opens that item's detail view, reporting not-found or disabled-feature errors
 * through the stored message callback.
 */
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.ViewModels;
using System;
using System.Collections.Generic;
using EldaTia.App.Core.DBEngine;
using Microsoft.Maui.Devices;
using System.Web;

namespace EldaTia.App.Core.Utilities
{
    public class NotificationUtils
    {
        /// <summary>
        /// Set on every HandleNotificationAction call and read by the private handlers afterwards;
        /// the three arguments are title, message and button text, as the error calls below pass
        /// them.
        /// </summary>
        private Action<string, string, string> ShowMessage;
        /// <summary>
        /// Receives a URL to show in a web view; used by action types "1" and "4".
        /// </summary>
        private Action<string> OpenWebView;
        #region Constants
        // NOTIFICHE
        private const string NOTIF_EVENTI = "eventi";
        /// <summary>
        /// Values of the second path segment matched in extractUriElements; a string switch
        /// compares them exactly, so case must match.
        /// </summary>
        private const string NOTIF_CLIENTI = "clienti";
        private const string NOTIF_CALENDARIO = "calendario";
        private const string NOTIF_PARTY = "party";
        private const string NOTIF_VENDITE_SPECIALI = "venditeSpeciali";
        private const string NOTIF_INDIVIDUAZIONI = "individuazioni";
        private const string NOTIF_TUTORIAL = "tutorial";
        private const string NOTIF_CURE_NATURE = "hocuradellanatura";
        private const string NOTIF_ORDERS = "ordine";
        private const string NOTIF_DIGITAL_CARD = "tesserino";
        private const string NOTIF_RECLUTAMENTI = "reclutamenti";
        private const string NOTIF_SURVEY = "survey";
        private const string NOTIF_MEETING = "meeting";
        #endregion
        #region Public Methods

        /// <summary>
        /// The callbacks are stored before dispatch so that the handlers reached from here can use
        /// them; an actionType other than "1" to "4" does nothing at all.
        /// </summary>
        public void HandleNotificationAction(string actionType, string action, System.Action<string, string, string> ShowMessage, System.Action<string> OpenWebView)
        {
            this.ShowMessage = ShowMessage;
            this.OpenWebView = OpenWebView;
            switch (actionType)
            {
                case "1":
                    GoToWebViewPage(action);
                    break;

                case "2":
                    extractUriElements(action);
                    break;

                case "3":
                    GoToInternalWebPage(action);
                    break;
                // Adds the jat query parameter, or overwrites an existing one, with the access
                // token, or an empty value when there is none, then opens the result as type "1"
                // does. Example: a query a=1 becomes a=1&jat=<token>.
                case "4":
                    var uriB = new UriBuilder(action);
                    var querys = HttpUtility.ParseQueryString(uriB.Query);
                    querys["jat"] = AppManager.Instance.JustUserPreferences.AccessToken ?? string.Empty;
                    // ToString re-encodes the collection as a query string, and the UriBuilder
                    // setter supplies the leading '?'.
                    uriB.Query = querys.ToString();
                    GoToWebViewPage(uriB.ToString());
                    break;

            }
        }


        #endregion

        #region private Methods
        /// <summary>
        /// Shows the stored error dialog with the element's localized name placed in front of the
        /// not-found text.
        /// </summary>
        void notifyNotFoundError(string element)
        {
                    ShowMessage(AppResources.GenericMultiFile_Error, element + AppResources.NotificationUtils_NotFound, AppResources.GenericMultiFile_Ok);
        }

        /// <summary>
        /// Expects a slash-separated path whose second segment names the area and whose optional
        /// third segment is an item id; segment 0 and any segment past the third are ignored.
        /// Example: "/clienti/&lt;guid&gt;" splits into "", "clienti" and "&lt;guid&gt;", so
        /// has3Segments is true and the Guid is parsed; "/eventi" opens the events list.
        /// </summary>
        void extractUriElements(string uri)
        {


            // Resolved on every call, together with the shared data context, and passed to every
            // handler whether or not that handler uses them.
            IMvxNavigationService navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            DB db = ApplicationDataContext.CtxV2Extender;

            string[] elements = uri.Split('/');
            string codAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda;
            // Text with no '/' yields a single element and falls through to the error message
            // below.
            if (elements.Length > 1)
            {
                bool has3Segments = elements.Length > 2;
                // Stays Guid.Empty when the third segment is not a Guid, so the Guid-based lookups
                // then search for the empty id.
                Guid itemDetailId = Guid.Empty;
                string itemDetailStringId = string.Empty;

                if (elements.Length > 2)
                {

                    Guid g = Guid.Empty;
                    var isGuid = Guid.TryParse(elements[2], out g);
                    if (isGuid)
                        itemDetailId = g;
                    // Leads keep their id as text, whether or not it reads as a Guid.
                    itemDetailStringId = elements[2];
                }

                // A segment that matches no case does nothing and shows no message.
                switch (elements[1])
                {
                    case NOTIF_EVENTI:
                        {
                            ActionNotificationEvent(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }
                    case NOTIF_PARTY:
                        {
                            ActionNotificationParty(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }
                    case NOTIF_CALENDARIO:
                        {
                            ActionNotificationCalendar(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }
                    case NOTIF_CLIENTI:
                        {
                            ActionNotificationClienti(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }

                    case NOTIF_VENDITE_SPECIALI:
                        {
                            ActionNotificationVenditeSpeciali(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }

                    case NOTIF_RECLUTAMENTI:
                        {
                            ActionNotificationReclutamenti(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }

                    case NOTIF_INDIVIDUAZIONI:
                        {
                            ActionNotificationIndividuazioni(navigation, db, has3Segments, codAzi, itemDetailStringId);
                            break;
                        }
                    case NOTIF_SURVEY:
                        {
                            ActionNotificationSurvey(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }
                    case NOTIF_MEETING:
                        {
                            ActionNotificationMeeting(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }
                    case NOTIF_TUTORIAL:
                        {
                            ActionNotificationTutorial(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }
                    case NOTIF_CURE_NATURE:
                        {
                            ActionNotificationCureNature(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }
                    case NOTIF_ORDERS:
                        {
                            ActionNotificationOrder(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }

                    case NOTIF_DIGITAL_CARD:
                        {
                            ActionNotificationDigitalCard(navigation, db, has3Segments, codAzi, itemDetailId);
                            break;
                        }
                }

            }
            else
                ShowMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.NotificationUtils_ImpossibileCompletareOperazione, AppResources.GenericMultiFile_Ok);

        }

        /// <summary>
        /// Requires the digital badge feature flag and otherwise shows the feature-not-active
        /// message; the path id is not read.
        /// </summary>
        private void ActionNotificationDigitalCard(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            if (AppManager.Instance.SyncPropertiesJust.IsDigitalBadgeAvailable())
            {
                navigation.Navigate<DigitalCardViewModel>();
            }
            else
                ShowMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.NotificationUtils_FunzioneNonAttiva, AppResources.GenericMultiFile_Ok);
        }

        /// <summary>
        /// Both the orders flag and the party/clients/appointments flag must be set; the orders
        /// list then opens with a null parameter.
        /// </summary>
        private void ActionNotificationOrder(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            if (AppManager.Instance.SyncPropertiesJust.IsOrdersAvailable() && AppManager.Instance.SyncPropertiesJust.IsPartyClientiAppuntamentiAvailable())
            {
                OrdersViewModel.Param parameters = new OrdersViewModel.Param(null);

                navigation.Navigate<OrdersViewModel, OrdersViewModel.Param>(parameters);
            }
            else
                ShowMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.NotificationUtils_FunzioneNonAttiva, AppResources.GenericMultiFile_Ok);
        }

        /// <summary>
        /// Gated by the nature-documents flag, in the same way as the digital card handler.
        /// </summary>
        private void ActionNotificationCureNature(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            if (AppManager.Instance.SyncPropertiesJust.IsDocNatureAvailable())
            {
                navigation.Navigate<CureNatureViewModel>();
            }
            else
                ShowMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.NotificationUtils_FunzioneNonAttiva, AppResources.GenericMultiFile_Ok);
        }

        /// <summary>
        /// The tutorial, meeting and survey screens open without any check and ignore any id.
        /// </summary>
        private void ActionNotificationTutorial(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            navigation.Navigate<TutorialViewModel>();
        }

        private void ActionNotificationMeeting(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            navigation.Navigate<MeetingViewModel>();
        }

        private void ActionNotificationSurvey(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            navigation.Navigate<SurveyViewModel>();
        }

        /// <summary>
        /// Only a three-segment path does anything. The id is looked up as text through the
        /// resolved data store, blocking on the asynchronous call. A null result or any exception,
        /// including a failed resolve, shows the not-found message.
        /// </summary>
        private void ActionNotificationIndividuazioni(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, string itemDetailStringId)
        {
            if (has3Segments)
            {
                try
                {
                    IDataStore<Individuazioni> indiDataStore = Mvx.IoCProvider.Resolve<IDataStore<Individuazioni>>();
                    Individuazioni item = indiDataStore.GetItemAsync(itemDetailStringId).Result;

                    if (item != null)
                    {
                        var _params = new IndiDetailViewModel.Params(item);
                        navigation.Navigate<IndiDetailViewModel,IndiDetailViewModel.Params>(_params);
                    }
                    else
                    {
                        notifyNotFoundError(AppResources.NotificationUtils_Individuazione);
                    }
                }
                catch
                {
                    notifyNotFoundError(AppResources.NotificationUtils_Individuazione);
                }
            }
        }

        /// <summary>
        /// Looks the recruitment up by company code and parsed Guid. A hit opens its documents
        /// screen and a miss shows not-found; a two-segment path opens the recruitments list
        /// instead.
        /// </summary>
        private void ActionNotificationReclutamenti(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            if (has3Segments)
            {
                Reclutamento item = DBRepository.DBReclutamentoRepo.GetItem(codAzi, itemDetailId);

                if (item != null)
                {
                    RecruitmentDocumentsViewModel.Paramters _p = new RecruitmentDocumentsViewModel.Paramters();
                    _p._reclutamento = item;
                    navigation.Navigate<RecruitmentDocumentsViewModel, RecruitmentDocumentsViewModel.Paramters>(_p);
                }
                else
                {
                    notifyNotFoundError(AppResources.NotificationUtils_Reclutamento);
                }
            }
            else
                navigation.Navigate<RecruitmentsViewModel>();
        }

        /// <summary>
        /// Only the two-segment form navigates, choosing between the older special sales screen and
        /// the image-based one by a feature flag.
        /// </summary>
        private void ActionNotificationVenditeSpeciali(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            if (!has3Segments)
                if (AppManager.Instance.SyncPropertiesJust.IsUseOldSpecialSalesAvailable())
                {
                    //MOSTRA OLD VENDITE SPECIALI
                    navigation.Navigate<SpecialSalesViewModel>();
                }
                else
                {
                    //MOSTRA NEW VENDITE SPECIALI

                    navigation.Navigate<SpecialSalesImgViewModel>();
                }


        }
        /// <summary>
        /// With an id, the detail screen receives only the Guid. An exception thrown by the
        /// repository lookup skips navigation and shows not-found. Without an id, the handler opens
        /// the client picker, configured to go to the detail view on tap, with a toolbar menu, a
        /// preloaded list and a floating button.
        /// </summary>
        private void ActionNotificationClienti(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {

            if (has3Segments)
            {
                try
                {
                    var item = db.ClienteRepo.Get(itemDetailId);
                    var _params = new ClienteDetailViewModel.Param(itemDetailId);
                    navigation.Navigate<ClienteDetailViewModel, ClienteDetailViewModel.Param>(_params);
                }
                catch
                {
                    notifyNotFoundError(AppResources.NotificationUtils_Cliente);
                }
            }
            else
            {
                var _params = new ChooseClienteViewModel.Param(AppResources.NotificationUtils_Clienti, String.Empty, String.Empty, "Cerca cliente, telefono, email", false, false, null, false, null);
                _params.ClickEvent = ChooseClienteViewModel.ClickEventEnum.GotoDetail;
                _params.ShowToolbarMenu = true;
                _params.PreloadList = true;
                _params.DrawFabButton = true;
                navigation.Navigate<ChooseClienteViewModel, ChooseClienteViewModel.Param>(_params);
            }
        }

        /// <summary>
        /// Same pattern as clients: the appointment detail by id when one is given, otherwise the
        /// calendar.
        /// </summary>
        private void ActionNotificationCalendar(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            if (has3Segments)
            {
                try
                {
                    var item = db.AppuntamentoRepo.Get(itemDetailId);
                    var _params = new AppuntamentoDetailViewModel.Param(itemDetailId);
                    navigation.Navigate<AppuntamentoDetailViewModel, AppuntamentoDetailViewModel.Param>(_params);
                }
                catch
                {
                    notifyNotFoundError(AppResources.NotificationUtils_Appuntamento);
                }
            }
            else
            {

                navigation.Navigate<CalendarViewModel>();
            }
        }

        /// <summary>
        /// Same pattern as clients: the party detail by id when one is given, otherwise the parties
        /// list with its parameter set to false.
        /// </summary>
        private void ActionNotificationParty(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            if (has3Segments)
            {
                try
                {
                    var item = db.PartyRepo.Get(itemDetailId);
                    var _params = new PartyDetailViewModel.Param(itemDetailId);
                    navigation.Navigate<PartyDetailViewModel, PartyDetailViewModel.Param>(_params);
                }
                catch
                {
                    notifyNotFoundError(AppResources.NotificationUtils_Party);
                }
            }
            else
            {
                var _params = new PartiesViewModel.Param(false);
                navigation.Navigate<PartiesViewModel, PartiesViewModel.Param>(_params);
            }
        }

        /// <summary>
        /// Unlike clients and parties, a missing event is detected by a null result rather than by
        /// an exception. The detail screen gets the company code and the id, not the fetched item.
        /// </summary>
        private void ActionNotificationEvent(IMvxNavigationService navigation, DB db, bool has3Segments, string codAzi, Guid itemDetailId)
        {
            if (has3Segments)
            {
                Evento item = DBRepository.DBEventoRepo.GetItem(codAzi, itemDetailId);

                if (item != null)
                {
                    EventDetailViewModel.Param _params = new EventDetailViewModel.Param();
                    _params._codAzi = codAzi;
                    _params._codEvento = itemDetailId;
                    navigation.Navigate<EventDetailViewModel, EventDetailViewModel.Param>(_params);
                }
                else
                {
                    notifyNotFoundError(AppResources.NotificationUtils_Evento);
                }
            }
            else
            {
                navigation.Navigate<EventsViewModel>();
            }
        }



        /// <summary>
        /// Opens the URL inside the app's own WebViewModel rather than through the caller's
        /// callback. The headers carry the app version, server device id, device details, username
        /// and a bearer access token. The URL and headers are JSON-serialized under the "parameter"
        /// key of the presentation bundle, so whatever reads that bundle finds them there.
        /// </summary>
        void GoToInternalWebPage(string action)
        {
            IMvxViewDispatcher mvxViewDispatcher = Mvx.IoCProvider.Resolve<IMvxViewDispatcher>();
            // Dictionary.Add throws on a duplicate key, which these fixed names never produce.
            var heads = new Dictionary<String, String>();
            heads.Add("aj-appversion", AppManager.Instance.JustUserPreferences.CurrentAppVersion);
            heads.Add("aj-devid", AppManager.Instance.SyncPropertiesJust.DeviceIDServer);
            heads.Add("aj-devidiom", DeviceInfo.Idiom.ToString());
            heads.Add("aj-devmanuf", DeviceInfo.Manufacturer);
            heads.Add("aj-devmodel", DeviceInfo.Model);
            heads.Add("aj-devplatform", DeviceInfo.Platform.ToString());
            heads.Add("aj-devversion", DeviceInfo.VersionString);
            heads.Add("aj-user", AppManager.Instance.JustUserPreferences.Username);
            heads.Add("Authorization", "Bearer " + AppManager.Instance.JustUserPreferences.AccessToken);
            
            var _params = new WebViewModel.Params(action, heads);

            var jSon = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

            string _result = jSon.SerializeObject(_params);

            Dictionary<string, string> dictionary = new Dictionary<string, string>
            {
                { "parameter", _result}
            };
            var customPresentationBundle = new MvxBundle(dictionary);

            mvxViewDispatcher.ShowViewModel(new MvxViewModelRequest<WebViewModel>(customPresentationBundle, null));
        }
        /// <summary>
        /// Does nothing when no web-view callback was supplied.
        /// </summary>
        void GoToWebViewPage(string urlToOpen)
        {
            OpenWebView?.Invoke(urlToOpen);
        }

        #endregion
    }
}
