/*
 * Drives the home screen: it gathers counts for the dashboard cards from the local database and,
 * when the user is logged in, from the "Home" entry of the web API configurations, then raises
 * callbacks so the view can redraw. Activate must run first, since it sets db and hooks card
 * loading to the end of page loading. Refresh runs the one-time event check and the first-login
 * welcome, then reloads the cards on a background task. The navigation methods open other pages,
 * some gated by the user's sync properties. The client choosers and the speed-party flow share one
 * self-removing messenger subscription whose token is kept in a field, so each new chooser
 * replaces the previous subscription.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Plugin.Messenger;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Interfaces;
using MvvmCross;
using Microsoft.Maui.Devices.Sensors;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Localization;
using static EldaTia.App.Core.Repositories.DBRepository;

namespace EldaTia.App.Core.ViewModels
{
    public class MainViewModel : JustLocationViewModelBase
    {
        #region Private Attributes

        /// <summary>
        /// Token of the one ChooseClienteMessage subscription shared by GoToChoosePadronaPage,
        /// GoToChooseClientePageForAppuntamento and SubscribeChooseClientClicked. Refresh and
        /// Dispose remove it, so a handler left from an earlier chooser does not navigate after the
        /// page returns or is disposed.
        /// </summary>
        private MvxSubscriptionToken chooseClienteMessageToken;
        /// <summary>
        /// Token of the speed-party filters-applied subscription; its handler removes itself after
        /// the first message.
        /// </summary>
        private MvxSubscriptionToken FiltersAppliedMessageToken;
        /// <summary>
        /// Assigned only in Activate. loadCardData and the OnLoadingEnd handler dereference it, so
        /// they need Activate to have run first.
        /// </summary>
        private IDB db;
        /// <summary>
        /// Localized texts filled by TranslateView and read later when building dialogs and chooser
        /// parameters.
        /// </summary>
        private string msg_Benvenuta, msg_OkButton, msg_AnnullaButton, msg_FirstInstallation;
        private string txt_NewParty, txt_PadronaDiCasa, txt_PadronaHint, msg_Title_Info, msg_FunctionNotActive;
        private string txt_NuovoAppuntamento, txt_ClienteRiferimento, txt_CercaCliente, txt_NuovoPartyRapido;   

        #endregion

        #region public Attributes

        /// <summary>
        /// Raised at the end of loadCardData, after every field of the new CurrentCardData is set.
        /// Every caller of loadCardData runs it on a background task, so this is not raised on the
        /// UI thread.
        /// </summary>
        public Action OnCardDataRetreived;
        /// <summary>
        /// Both count callbacks are raised only on a logged-in card load, with 0 when the Home
        /// payload or its list is missing.
        /// </summary>
        public Action<int> OnNotificationCountRetreived;
        public Action<int> OnTutorialNotificationCountRetreived;
        /// <summary>
        /// Raised by the speed-party flow when no location is obtained; the flow then stops.
        /// </summary>
        public Action OnAdvanceSearchLocationFailed;

        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        /// <summary>
        /// Re-entry guard for loadCardData. It is true while a load runs and reset in its finally
        /// block, so a second call during a load returns at once.
        /// </summary>
        public bool isInLoadingCard { get; private set; }

        /// <summary>
        /// Resolved from the IoC container on each access, not cached.
        /// </summary>
        protected IWebApiConfigurations WebApiConfigurations => Mvx.IoCProvider.Resolve<IWebApiConfigurations>();

        public string CurrentWeek { get; private set; }
        /// <summary>
        /// Stays null until a logged-in card load reads the Home payload, and becomes null again if
        /// that payload is missing.
        /// </summary>
        public bool? IsOpenedWeek { get; private set; }

        #endregion

        #region OBJ

        /// <summary>
        /// Snapshot of the dashboard counts. loadCardData assigns a fresh instance before filling
        /// it, so a reader holding the previous object keeps consistent values. CurrentCardData
        /// itself points at the new object while it is still being filled, so read it after
        /// OnCardDataRetreived.
        /// </summary>
        public class CardData
        {
            public int ReclutamentiDaInviare { get; set; } = 0;
            public int AppuntamentiInProgramma { get; set; } = 0;
            public int EventiInProgramma { get; set; } = 0;
            public int TotaleClienti { get; set; } = 0;
            public float TotaleParties { get; set; } = 0;
            public int IndividuazioniDaGestire { get; set; } = 0;
            /// <summary>
            /// True when items wait to be synced or a token refresh is needed.
            /// </summary>
            public bool ShowSync { get; set; }
            public bool ShowNewOrder { get; set; }
            public bool ShowOnlyProgram { get; set; }
        }

        public CardData CurrentCardData = new CardData();
        #endregion

        #region INIT

        /// <summary>
        /// When true, the next logged-in card load clears the cached web API configurations before
        /// reading "Home". It is cleared only on the logged-in path.
        /// </summary>
        bool refreshApiConfig = true;


        /// <summary>
        /// The injected sync properties supply the name in the welcome text and the feature gates.
        /// The texts are loaded here, so they are ready before Activate.
        /// </summary>
        public MainViewModel(IJustSyncProperties iSyncPropertiesJust)
        {
            SyncPropertiesJust = iSyncPropertiesJust;
            TranslateView();
        }

        /// <summary>
        /// Also fills the private text fields. The dialogs and choosers read those fields, so they
        /// show the language loaded by the last call.
        /// </summary>
        public override void TranslateView()
        {
            base.TranslateView();
            msg_Benvenuta = TextSource.GetText("Msg_Benvenuta");
            msg_OkButton = TextSource.GetText("Msg_OkButton");
            msg_AnnullaButton = TextSource.GetText("Msg_AnnullaButton");
            msg_FirstInstallation = TextSource.GetText("Msg_FirstInstallation");
            
            txt_NewParty = TextSource.GetText("NewParty");
            txt_PadronaDiCasa = TextSource.GetText("PadronaDiCasa");
            txt_PadronaHint = TextSource.GetText("PadronaHint");
            msg_Title_Info = TextSource.GetText("Msg_Title_Info");
            msg_FunctionNotActive = TextSource.GetText("Msg_FunctionNotActive");
            txt_NuovoAppuntamento = TextSource.GetText("NuovoAppuntamento");
            txt_ClienteRiferimento = TextSource.GetText("ClienteRiferimento");
            txt_CercaCliente = TextSource.GetText("CercaCliente");
            txt_NuovoPartyRapido = TextSource.GetText("NuovoPartyRapido");
        }

        public override void Activate()
        {
            base.Activate();         
            db = ApplicationDataContext.CtxV2Extender;
            // Reinitializes the shared sync properties from the current user preferences on every
            // activation.
            AppManager.Instance.SyncPropertiesJust.Reinitialize(AppManager.Instance.JustUserPreferences);

            if (StaticConf.isLogged)
            {
                // Started only when both the username and the proxy server are empty, and it is
                // not awaited.
                if (string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.Username) && string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.ProxyServer))
                {
                    Task.Run(async () => await GetPointServerIfNull());
                }


                // Until the post-migration event check has run, each Activate sets the last-sync
                // time to now, in milliseconds since DateTime.MinValue, and resets the sync timer
                // to 0. Refresh sets the flag after CheckEvents completes, and that stops this
                // step.
                if (!AppManager.Instance.JustUserPreferences.IsEventSyncedPostFirstMigration)
                {
                    AppManager.Instance.JustUserPreferences.DateLastSync = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                    AppManager.Instance.JustUserPreferences.DateLastSyncTimer = 0;
                }
            }

            // Each time loading ends, a background task awaits a token refresh when db flags one
            // as needed, and only then reloads the cards.
            OnLoadingEnd += () => {

                new Task(async () =>
                {
                    if (db.isRefreshTokenNeeded)
                        await AppManager.Instance.WebApiHelper.RefreshToken();

                    loadCardData();

                }).Start();
            };
        
            // Version check started on the thread pool without awaiting.
            Task.Run(async () => await RequestVersionAppSupported(true));
        }

        private async Task GetPointServerIfNull()
        {
            await Task.FromResult(0);
        }

        /// <summary>
        /// Being async void, it returns to its caller at the first await. The card reload at the
        /// end starts only after the event check has finished.
        /// </summary>
        public override async void Refresh()
        {
            base.Refresh();

            // Drops any pending chooser subscription, so a selection left from an earlier chooser
            // does not trigger navigation on return to this page.
            if (chooseClienteMessageToken != null)
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);

            if (StaticConf.isLogged)
            {
                // One-time step. It shows upload progress, recomputes the synced flag of every
                // event under the loading indicator, then sets the preference flag so later
                // refreshes skip it.
                if (!AppManager.Instance.JustUserPreferences.IsEventSyncedPostFirstMigration)
                {
                    OnUploadProgressStart?.Invoke(AppResources.MainViewModel_CheckEventsSynced, null);
                    await AttachLoading(() => CheckEvents());
                    OnUploadProgressEnd?.Invoke();
                    AppManager.Instance.JustUserPreferences.IsEventSyncedPostFirstMigration = true;
                }


                // On first login the welcome dialog is shown once. Confirming it starts
                // SyncData(true, true, true, true). The flag is cleared right after showing, so
                // the dialog does not reappear.
                if (StaticConf.syncForFirstLogin)
                {
                    OnDefaultMessage?.Invoke(msg_Benvenuta, msg_Benvenuta + " " + SyncPropertiesJust.Name + " " + msg_FirstInstallation, msg_OkButton,
                     msg_AnnullaButton, () => SyncData(true, true, true, true), null);

                    StaticConf.syncForFirstLogin = false;
                }

                IsThereSomeToSync(true, true);
            }

            // Reloads on a background task, which loadCardData needs because it blocks on the sync
            // check.
            new Task(() => loadCardData()).Start();
        }

        public override void Dispose()
        {
            base.Dispose();

            if (chooseClienteMessageToken != null)
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
        }

        async Task CheckEvents()
        {
            // Runs on the thread pool, and each event is saved on its own right after its flag is
            // recomputed.
            await Task.Run(() =>
            {
                foreach (var eventoItem in DBEventoRepo.GetItems())
                {
                    // IS_SYNCED is stored as the negation of CheckItemNotSynced.
                    eventoItem.IS_SYNCED = !eventoItem.CheckItemNotSynced();
                    DBEventoRepo.SaveItem(eventoItem);
                }
            });
        }

        #endregion

        #region OnEvents

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // Forces the next card load to clear the cached web API configurations, so the Home
            // counts come from a cleared cache after the user returns.
            refreshApiConfig = true;
        }

        
        #endregion

        #region Actions

        void loadCardData()
        {
            if (isInLoadingCard)
                return;

            try
            {
                isInLoadingCard = true;
                // Local counts first: the current-week total from the party repository, valid
                // clients, future appointments, recruitments not yet synced and future events.
                CurrentCardData = new CardData();
                CurrentCardData.TotaleParties = db.PartyRepo.GetCurrentSettimanaTotalOrder();
                CurrentCardData.TotaleClienti = db.ClienteRepo.GetValidItems().Count();
                CurrentCardData.AppuntamentiInProgramma = db.AppuntamentoRepo.GetFutureAppuntamentiCount();
                CurrentCardData.ReclutamentiDaInviare = DBReclutamentoRepo.GetNotSyncedItemCount();
                CurrentCardData.EventiInProgramma = DBEventoRepo.GetFutureEventsCount();

                // Each Set helper accepts a null Home payload, so a missing "Home" entry yields
                // zero counts, false order flags and null week data.
                if (StaticConf.isLogged)
                {
                    if (refreshApiConfig)
                        WebApiConfigurations.ClearConfigurations();
                    refreshApiConfig = false;

                    HomeDataModel countsHome = WebApiConfigurations.GetValue<HomeDataModel>("Home");
                    SetWeekData(countsHome);
                    SetIndividuazioniData(countsHome);
                    SetOrdersData(countsHome);
                    SetNotificationsData(countsHome);
                    SetTutorialsData(countsHome);
                }


                // Blocks this background thread on the async sync check with .Result; this is
                // acceptable here only because loadCardData always runs off the UI thread. A check
                // stopped by another page's Activate (StopCheckIsThereSomeToSync) counts as none.
                int itemsToSync = AppManager.Instance.SyncAllData.IsThereSomeToSync().ContinueWith(t => t.IsCanceled ? 0 : t.Result).Result;
                // Example: with 0 items to sync but a pending token refresh, ShowSync is still
                // true.
                CurrentCardData.ShowSync = itemsToSync > 0 || db.isRefreshTokenNeeded;


                OnCardDataRetreived?.Invoke();

            }
            finally
            {
                // Reset even when a repository or web API call throws, so one failed load does not
                // block later ones. The exception still reaches the calling task.
                isInLoadingCard = false;
            }
        }

        private void SetTutorialsData(HomeDataModel countsHome)
        {
            // Example: a payload whose Tutorial list holds 3 entries gives 3, and a null Tutorial
            // list gives 0.
            int tutorialsCount = countsHome?.Tutorial?.Count ?? 0;
            OnTutorialNotificationCountRetreived?.Invoke(tutorialsCount);
        }

        private void SetNotificationsData(HomeDataModel countsHome)
        {
            int notificationsCount = countsHome?.Notifications?.Count ?? 0;
            OnNotificationCountRetreived?.Invoke(notificationsCount);
        }

        private void SetIndividuazioniData(HomeDataModel countsHome)
        {
            // A missing payload or Individuazioni list counts as zero.
            CurrentCardData.IndividuazioniDaGestire = countsHome?.Individuazioni?.Count ?? 0;
        }

        private void SetOrdersData(HomeDataModel countsHome)
        {
            // Both flags are false when the payload or its Orders part is missing.
            CurrentCardData.ShowNewOrder = countsHome?.Orders?.IsShowNewOrder ?? false;
            CurrentCardData.ShowOnlyProgram = countsHome?.Orders?.IsShowOnlyProgram ?? false;
        }

        private void SetWeekData(HomeDataModel countsHome)
        {
            CurrentWeek = countsHome?.CurrentWeek;
            IsOpenedWeek = countsHome?.IsOpenedWeek;
        }

        void handleChooseCliente(ChooseClienteMessage clienteMessage)
        {
            GoToNewPartyPage(clienteMessage.Cliente);
        }
        #endregion

        #region Navigation

        public void OpenMenu()
        {
            ShowViewModel<MenuViewModel>();
        }

        public void GoToEventsPage()
        {
            // When the feature is not available, an informational "function not active" alert is
            // shown instead of navigating. The special sales and recruitment pages follow the same
            // pattern.
            if (SyncPropertiesJust.IsEventsAvailable())
            {
                ShowViewModel<EventsViewModel>();
            }
            else
            {
                OnAlertMessage?.Invoke(msg_Title_Info, msg_FunctionNotActive, LanguageKeys.MessageType.Info, null, null, null);
            }
        }

        public void GoToCreateEventPage()
        {
            // Opens the new-event editor with no event and an empty id. When
            // IsIncaricataOCapogruppo is true, nothing happens and no alert is shown.
            if (!AppManager.Instance.SyncPropertiesJust.IsIncaricataOCapogruppo())
            { 
                var parameters = new EventDetailEditViewModel.Params(null, Guid.Empty, StaticConf.EntityEditPageMode.NEW);
                ShowViewModel<EventDetailEditViewModel, EventDetailEditViewModel.Params>(parameters);
            }
        }
      
        public void GoToPartyPage()
        {
            ShowViewModel<PartiesViewModel, PartiesViewModel.Param>(new PartiesViewModel.Param(false));
        }

        public void GoToChoosePadronaPage(bool closeOnSelect = false)
        {
            // One-shot subscription: it unsubscribes itself after the first selection. It shares
            // chooseClienteMessageToken with the other choosers, so the previous subscription is
            // removed before a new one is made.
            if (chooseClienteMessageToken != null)
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            // The handler removes its own subscription after the first message, so only one
            // selection navigates.
            chooseClienteMessageToken = MessengerInstance.Subscribe<ChooseClienteMessage>((ChooseClienteMessage p) =>
            {
                handleChooseCliente(p);
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            });
            // Preloaded chooser with the new-party texts. The selected client is handed to
            // GoToNewPartyPage through handleChooseCliente.
            ChooseClienteViewModel.Param param = new (txt_NewParty, txt_PadronaDiCasa, txt_PadronaHint, "", closeOnSelect, false, null, false, null) { PreloadList = true };
            ShowViewModel<ChooseClienteViewModel, ChooseClienteViewModel.Param>(param);
        }

        public void GoToNewPartyPage(Cliente padronaDiCasa)
        {
            // NEW-mode party with the given client and an empty id. Its last argument is false,
            // whereas GoToNewSpeedPartyPage passes true.
            CreateEditPartyViewModel.Params param = new CreateEditPartyViewModel.Params(padronaDiCasa, Guid.Empty, StaticConf.EntityEditPageMode.NEW, false);
            ShowViewModel<CreateEditPartyViewModel, CreateEditPartyViewModel.Params>(param);
        }

        public void GoToSpecialSalesPage()
        {
            if (SyncPropertiesJust.IsSpecialSalesAvailable())
            {
                // Opens one of two special sales pages, chosen by IsUseOldSpecialSalesAvailable.
                if (SyncPropertiesJust.IsUseOldSpecialSalesAvailable())
                    ShowViewModel<SpecialSalesViewModel>();
                else
                    ShowViewModel<SpecialSalesImgViewModel>();
            }
            else
            {
                OnAlertMessage?.Invoke(msg_Title_Info, msg_FunctionNotActive, LanguageKeys.MessageType.Info, null, null, null);
            }
        }

        public void GoToRecruitmenPage()
        {
            if (SyncPropertiesJust.IsRecruitmentsAviable())
            {
                ShowViewModel<RecruitmentsViewModel>();
            }
            else
            {
                OnAlertMessage?.Invoke(msg_Title_Info, msg_FunctionNotActive, LanguageKeys.MessageType.Info, null, null, null);
            }
        }

        public void GoToRecruitmenDataPage()
        {
            ShowViewModel<RecruitmentDataViewModel>();
        }
        
        public void GoToCreateNewClientPage()
        {
            var parameters = new CreateEditClienteViewModel.Params(null, StaticConf.EntityEditPageMode.NEW, true);
            ShowViewModel<CreateEditClienteViewModel, CreateEditClienteViewModel.Params>(parameters);
        }
        
        /// <summary>
        /// Same self-removing subscription as GoToChoosePadronaPage, but with ShowNoClient set.
        /// GoToNewAppuntamentoPage accepts a null client and then passes a null id through
        /// cliente?.Id.
        /// </summary>
        public void GoToChooseClientePageForAppuntamento(bool closeOnSelect = false)
        {
            if (chooseClienteMessageToken != null)
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            chooseClienteMessageToken = MessengerInstance.Subscribe<ChooseClienteMessage>((ChooseClienteMessage p) =>
            {
                GoToNewAppuntamentoPage(p.Cliente);
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            });
            ChooseClienteViewModel.Param param = new (txt_NuovoAppuntamento, txt_ClienteRiferimento, txt_CercaCliente, "", closeOnSelect, false, null, false, null) { PreloadList = true };
            param.ShowNoClient = true;
            ShowViewModel<ChooseClienteViewModel, ChooseClienteViewModel.Param>(param);
        }
        
        private void GoToNewAppuntamentoPage(Cliente cliente)
        {
            var parameters = new CreateEditAppuntamentoViewModel.Params(cliente?.Id, null, Guid.Empty, StaticConf.EntityEditPageMode.NEW, true);
            ShowViewModel<CreateEditAppuntamentoViewModel, CreateEditAppuntamentoViewModel.Params>(parameters);
        }

        /// <summary>
        /// Starts the speed-party flow on the thread pool without awaiting. Its chain is location,
        /// advanced search, chooser, then GoToNewSpeedPartyPage.
        /// </summary>
        public void GoToSpeedParty()
        {
            Task.Run(async () => await AdvancedSearchByPositon());
        }

        /// <summary>
        /// Stores the chosen client in partyParams, which already holds the location, so
        /// GoToNewSpeedPartyPage receives both.
        /// </summary>
        private void SubscribeChooseClientClicked(PartyRapido partyParams)
        {
            if (chooseClienteMessageToken != null)
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            chooseClienteMessageToken = MessengerInstance.Subscribe<ChooseClienteMessage>((ChooseClienteMessage c) =>
            {
                partyParams.Pdc = c.Cliente;
                GoToNewSpeedPartyPage(partyParams);
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            });
        }

        void SubscribeAdvancedSearchFinish()
        {
            FiltersAppliedMessageToken = MessengerInstance.Subscribe<ClientiFiltersAppliedMessage>((ClientiFiltersAppliedMessage obj) =>
            {
                var clienti = obj.ClientiList;
                ShowViewModel<ChooseClienteViewModel, ChooseClienteViewModel.Param>(GetChooseClienteParameters(clienti));
                MessengerInstance.Unsubscribe<ClientiFiltersAppliedMessage>(FiltersAppliedMessageToken);                
            });
        }

        /// <summary>
        /// Chooser fed with the advanced search results and the current location, with PreloadList
        /// off and the quick-party title.
        /// </summary>
        ChooseClienteViewModel.Param GetChooseClienteParameters(List<AdvancedSearchClienteModel> advancedSearchResults)
        {
            return new ChooseClienteViewModel.Param(txt_NuovoPartyRapido, txt_PadronaDiCasa, txt_PadronaHint, "", false, true, advancedSearchResults, true, CurrentLocation) { PreloadList = false };
        }

        private async Task AdvancedSearchByPositon()
        {

            // Runs on the main thread and shows the loading indicator while the location is read
            // through the GPS check.
            await InvokeOnMainThreadAsync(async () =>
            {
                var location = await AttachLoading(() => GetCurrentLocationWithCheckGpsAsync());
                if (location == null)
                {
                    OnAdvanceSearchLocationFailed?.Invoke();
                    return;
                }

                PartyRapido partyRapidoParams = new () { Location = location };
                
                // Both handlers are subscribed before StartAdvancedSearch, so a filters-applied
                // message sent by the search finds a listener.
                SubscribeAdvancedSearchFinish();
                SubscribeChooseClientClicked(partyRapidoParams);

                // The search view model is created and driven directly instead of being navigated
                // to. Its alert and loading events receive this page's handlers as they are at
                // this moment.
                AdvancedSearchViewModel advancedSearchViewModel = new();
                advancedSearchViewModel.OnAlertMessage += OnAlertMessage;
                advancedSearchViewModel.OnLoadingStart += OnLoadingStart;
                advancedSearchViewModel.OnLoadingEnd += OnLoadingEnd;
                advancedSearchViewModel.Parameters = GetAdvancedSearchParam();
                advancedSearchViewModel.SetCurrentLocation(location);
                advancedSearchViewModel.StartAdvancedSearch();

            }, true);

      
        }

        AdvancedSearchViewModel.Param GetAdvancedSearchParam()
        {
            return new AdvancedSearchViewModel.Param(GetAdvancedSearchConfig());
        }

        AdvancedSearchViewModel.AdvancedSearchConfiguration GetAdvancedSearchConfig()
        {
            // Fixed speed-party search settings: DistanceFilter 1 and at most 50 results.
            return new AdvancedSearchViewModel.AdvancedSearchConfiguration
            {
                DistanceFilter = 1,
                LimitResults = 50,
                IsSpeedParty = true
            };
        }

        /// <summary>
        /// Creates and saves the new party without navigating. The editor view model gets NEW-mode
        /// params with the chosen client and the speed-party flag, is wired to this page's alert
        /// and loading handlers, and is activated before saving. partyRapidoParams.Pdc must be set,
        /// because its Citta is read.
        /// </summary>
        public void GoToNewSpeedPartyPage(PartyRapido partyRapidoParams)
        {
            CreateEditPartyViewModel.Params parameters = new (partyRapidoParams.Pdc, Guid.Empty, StaticConf.EntityEditPageMode.NEW, true);
            var party = new CreateEditPartyViewModel(Mvx.IoCProvider.Resolve<IModelsUtilities>());
            party.Parameters = parameters;
            party.OnAlertMessage += OnAlertMessage;
            party.OnLoadingStart += OnLoadingStart;
            party.OnLoadingEnd += OnLoadingEnd;
            party.Activate();

            // When the client has no city, reverse geocoding of the search location supplies
            // SpeedPartyPosition, and the save runs in its callback. Otherwise the save runs at
            // once, without setting SpeedPartyPosition.
            if (partyRapidoParams.Pdc.Citta == null)
            {
                Utilities.Geolocate geo = new(partyRapidoParams.Pdc);
                geo.OnReverseGeocodingClienteFinished += (success, cliente) =>
                {
                    party.Parameters.SpeedPartyPosition = cliente.Citta;
                    party.SaveChanges();
                };
                Task.Run(async () => await geo.startReverseGeocoding(partyRapidoParams.Location));
            }
            else
            {
                party.SaveChanges();
            }
        }

        #endregion

    }
}
