/*
 * Backs a screen where the user picks a customer, either from a text search over the customer
 * repository or from advanced-search results that arrive as a ClientiFiltersAppliedMessage. Two
 * lists are kept: ClientiList of full Cliente records and _advancedSearchList of search-result
 * rows. AdvancedSearchActive decides which list clicks, reordering and callbacks use. In
 * speed-party mode, Init and Activate preload the rows in distance order, and ViewAppeared either
 * shows a dialog for zero or one result or, for several, loads each row as a Cliente in the
 * background. A choice is either published as a ChooseClienteMessage or opens the customer's
 * detail page, depending on Param.ClickEvent, and results reach the view through Action callbacks.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using MvvmCross.Plugin.Messenger;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class ChooseClienteViewModel : JustViewModelBase<ChooseClienteViewModel.Param>
    {
        /// <summary>
        /// Set in Init and used only by AssignGeolocalizedAddressIfSpeedParty; every other
        /// repository call goes through Db, which is set in Activate.
        /// </summary>
        IDB db;
        private bool _advancedSearchActive;
        public bool AdvancedSearchActive
        {
            get { return _advancedSearchActive; }
            // Turning the flag off drops the stored advanced-search Configuration, so the next
            // GoSearchClientiAdvanced passes null; turning it on keeps the current value.
            set
            {
                _advancedSearchActive = value;
                if (!value)
                {
                    Configuration = null;
                }
            }
        }

        /// <summary>
        /// View callbacks; SearchContacts and SetAdvancedSearchResult invoke OnSearchContactsEnded
        /// from inside a task they start, not from the caller.
        /// </summary>
        public Action<List<Cliente>> OnSearchContactsEnded;
        public Action<List<AdvancedSearchClienteModel>> OnAdvancedSearchFinished;
        public Action OpenSystemContactPicker;
        public Action<List<AdvancedSearchClienteModel>> OnSpeedPartyClientsResult;
        AdvancedSearchViewModel.AdvancedSearchConfiguration Configuration;
        MvxSubscriptionToken FiltersAppliedMessageToken = null;
        private List<AdvancedSearchClienteModel> _advancedSearchList = new List<AdvancedSearchClienteModel>();
        public List<AdvancedSearchClienteModel> AdvancedSearchList
        {
            // The getter has a side effect: while AdvancedSearchActive is false it empties the
            // backing list in place. A list taken from a filter message is the same object the
            // message carried, so that list is emptied too.
            get
            {
                if (!AdvancedSearchActive)
                {
                    _advancedSearchList.Clear();
                }
                return _advancedSearchList;
            }
        }

        /// <summary>
        /// The list reference is replaced by search, ordering and ChangeClientList rather than
        /// edited; only SetNearlFarthest changes flags on its items.
        /// </summary>
        public List<Cliente> ClientiList { get; private set; } = new List<Cliente>();

        public EldaTia.App.Core.Interfaces.IModelsUtilities ModelsUtilities { get; set; }

        public ChooseClienteViewModel(EldaTia.App.Core.Interfaces.IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
        }

        public enum ListOrder
        {
            Alfa, MostRecent, Distance
        }

        /// <summary>
        /// Starts as Alfa, the first enum member, until Activate sets Distance for speed party or
        /// HandleOrderChanged picks another order.
        /// </summary>
        ListOrder CurrentListOrder;

        EldaTia.App.Core.Repositories.IDB Db;

        protected override void Init(Param parameter)
        {
            db = ApplicationDataContext.CtxV2Extender;
            Parameters.ToolbarTitle = parameter?.ToolbarTitle;
            Parameters.Title = parameter?.Title;
            Parameters.SearchHint = parameter?.SearchHint;
            Parameters.SearchDescription = parameter?.SearchDescription;
            // parameter must not be null: the strings above use ?., but IsSpeedParty and the
            // preload list are read from it directly.
            Parameters.IsSpeedParty = parameter.IsSpeedParty;

            if (Parameters.IsSpeedParty)
            {
                AdvancedSearchActive = true;
            }
            if (parameter.AdvancedSearchClientePreloadList?.Count > 0)
            {
                // OrderBy builds a new list, so the caller's list is not reordered, and later
                // clears of the backing list do not reach it. Example: distances 5, 1, 3 become 1,
                // 3, 5.
                _advancedSearchList = parameter.AdvancedSearchClientePreloadList.OrderBy(x => x.Distanza).ToList();
            }
        }

        string textSearch = "";

        public override void Activate()
        {
            base.Activate();
            // Db is assigned only here, so SearchContacts, the existence check and customer
            // lookups need Activate to have run first.
            Db = ApplicationDataContext.CtxV2Extender;

            if (Parameters.IsSpeedParty)
            {
                CurrentListOrder = ListOrder.Distance;
                SubscribeAdvancedSearchResults();
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            if (Parameters.IsSpeedParty)
            {
                CheckSpeedPartyClientsResult();
            }
        }

        private void CheckSpeedPartyClientsResult()
        {
            // Branches on the preloaded result count. Zero offers another customer or leaving, one
            // offers creating the party for that customer, and two or more show the list.
            switch (_advancedSearchList.Count)
            {
                case 0:
                    OnDefaultMessage?.Invoke(TextSource.GetText("LabelPartyRapido"), TextSource.GetText("MessageZeroResult"), TextSource.GetText("Seleziona"), TextSource.GetText("Annulla"),
                        () => { ChooseAnotherClient(); },
                        () => { GoBack(); });
                    break;
                case 1:
                    var choosedClient = _advancedSearchList[0];
                    string clienteName = $"{choosedClient.Nome} {choosedClient.Cognome}";
                    OnDefaultMessageThreeAction(TextSource.GetText("LabelPartyRapido"), string.Format(TextSource.GetText("LabelCreazioneParty"), clienteName), TextSource.GetText("ButtonCreaParty"), TextSource.GetText("ScegliAltro"), TextSource.GetText("Annulla"),
                        () => { CreateSpeedPartyFromAdvancedSearchCliente(choosedClient); },
                        () => { ChooseAnotherClient(); },
                        () => { GoBack(); });
                    break;
                default:
                    // Keeps the flag on so the AdvancedSearchList getter read in Refresh does not
                    // empty the rows before SetAdvancedSearchResult takes them.
                    AdvancedSearchActive = true;
                    Refresh();
                    break;
            }
        }

        public void ShowSpeedPartyNoResultAlert()
        {
            OnDefaultMessage?.Invoke(TextSource.GetText("LabelPartyRapido"), TextSource.GetText("MessageZeroResult"), TextSource.GetText("ScegliAltro"), TextSource.GetText("Annulla"),
                () => { ChooseAnotherClient(); },
                () => { GoBack(); });
        }

        private void SetNearlFarthest(List<Cliente> speedPartyClients)
        {
            // Only the first and last entries are flagged, so the flags follow whatever order the
            // list already has, and a single customer gets neither. Example: three customers at
            // distances 1, 3, 5 in that order mark 1 as nearest and 5 as farthest.
            if (speedPartyClients.Count >= 2)
            {
                speedPartyClients.First().IsNearlest = true;
                speedPartyClients.Last().IsFarthest = true;
            }
        }

        private void ChooseAnotherClient()
        {
            // Leaves speed-party mode for a plain list. Clearing the flag drops Configuration, and
            // PreloadList makes Refresh load all customers through SearchContacts when no search
            // text is set.
            AdvancedSearchActive = false;
            Parameters.IsSpeedParty = false;
            Parameters.PreloadList = true;
            Refresh();
        }

        public override void Refresh()
        {
            if (FiltersAppliedMessageToken != null)
            {
                // After this, filter results published later are no longer received until
                // SubscribeAdvancedSearchResults runs again.
                MessengerInstance.Unsubscribe<ClientiFiltersAppliedMessage>(FiltersAppliedMessageToken);
            }
            base.Refresh();
            // The textSearch check keeps a search the user typed from being replaced by the
            // unfiltered list on refresh.
            if (Parameters.PreloadList && !AdvancedSearchActive && string.IsNullOrEmpty(textSearch))
            {
                SearchContacts();
            }
            // Reading AdvancedSearchList empties it when advanced search is off, so this branch
            // can only run while the flag is on.
            if (Parameters.IsSpeedParty && AdvancedSearchList.Count > 0)
            {
                SetAdvancedSearchResult();
            }
            OnUIUpdate?.Invoke();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (FiltersAppliedMessageToken != null)
            {
                MessengerInstance.Unsubscribe<ClientiFiltersAppliedMessage>(FiltersAppliedMessageToken);
            }
        }

        public void SearchContacts(string newSearchText = "")
        {
            textSearch = newSearchText;
            // The empty default searches with empty text, which is how Refresh loads the full
            // list; text results end any advanced-search view by clearing the flag.
            Task t = new Task(() =>
            {
                ClientiList = Db.ClienteRepo.Search(newSearchText);
                applyOrder2List();
                AdvancedSearchActive = false;
                OnSearchContactsEnded?.Invoke(ClientiList);
            });
            t.Start();
        }

        private void SetAdvancedSearchResult()
        {
            // Each result is looked up in the repository one by one, so this list holds as many
            // customers as there are advanced search results. The results are taken here: an
            // earlier run of this task clears the flag, and the getter then empties the list.
            var results = AdvancedSearchList.ToList();
            // The flag is still on while ordering inside the task. With Distance order, only the
            // rows are re-sorted and ClientiList keeps the snapshot's order. Clearing the flag
            // afterwards makes later clicks index ClientiList.
            Task t = new Task(() =>
            {
                ChangeClientList(results.Select(x => GetClienteFromAdvancedSearchCliente(x)).ToList());
                applyOrder2List();
                SetNearlFarthest(ClientiList);
                AdvancedSearchActive = false;
                OnSearchContactsEnded?.Invoke(ClientiList);
            });
            t.Start();
        }

        private void startSync()
        {
            SyncData(true, true, true, true, true);
        }

        /// <summary>
        /// Which list gets sorted depends on both the order and the flag. Alfa sorts ClientiList by
        /// name, surname, then creation date, and sorts the rows by name when active. MostRecent
        /// sorts only ClientiList, newest update first. Distance sorts only the rows, and only when
        /// active, so Distance with the flag off changes nothing.
        /// </summary>
        private void applyOrder2List()
        {
            if (CurrentListOrder == ListOrder.Alfa)
            {
                ClientiList = ClientiList.OrderBy(t => (t.Nome, t.Cognome, t.DateCreated)).ToList();
                if (AdvancedSearchActive)
                {
                    _advancedSearchList = _advancedSearchList.OrderBy(arg => arg.Nome).ToList();
                }
            }

            if (CurrentListOrder == ListOrder.MostRecent)
            {
                ClientiList = ClientiList.OrderByDescending(t => t.DateUpdated).ToList();
            }

            if (CurrentListOrder == ListOrder.Distance && AdvancedSearchActive)
            {
                _advancedSearchList = _advancedSearchList.OrderBy(arg => arg.Distanza).ToList();
            }
        }

        /// <summary>
        /// Re-sorts in memory without querying again, then passes whichever list is active to the
        /// view through the matching callback.
        /// </summary>
        public void HandleOrderChanged(ListOrder order)
        {
            this.CurrentListOrder = order;
            applyOrder2List();

            if (AdvancedSearchActive)
            {
                OnAdvancedSearchFinished?.Invoke(_advancedSearchList);
            }
            else
            {
                OnSearchContactsEnded?.Invoke(ClientiList);
            }
        }

        private bool IsClienteWithoutAddress(Cliente cliente)
        {
            // True only when all four address parts are null, empty or whitespace; a city alone
            // counts as having an address.
            return string.IsNullOrWhiteSpace(cliente.Indirizzo) &&
                   string.IsNullOrWhiteSpace(cliente.Cap) &&
                   string.IsNullOrWhiteSpace(cliente.Citta) &&
                   string.IsNullOrWhiteSpace(cliente.Provincia);
        }

        private void AssignGeolocalizedAddressIfSpeedParty(Cliente cliente)
        {
            try
            {
                // This checks IsFromSpeedParty, not IsSpeedParty, and only fills customers that
                // have no address at all.
                if (Parameters.IsFromSpeedParty && IsClienteWithoutAddress(cliente))
                {
                    var geolocate = new Geolocate(cliente);
                    geolocate.startReverseGeocoding(Parameters.Location);
                    // The double coordinates are narrowed to float, keeping about seven
                    // significant digits.
                    cliente.Lat = (float)Parameters.Location.Latitude;
                    cliente.Lng = (float)Parameters.Location.Longitude;
                    db.ClienteRepo.Update(cliente, false);
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported at FATAL level and swallowed, so HandleListResultClick
                // still publishes the selection.
                Analytics.Track(ex.Message, GetType().Name + " Funzione AssignGeolocalizedAddressIfSpeedParty geolocalizza e assegna indirizzo al cliente", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.FATAL);
            }
        }

        public enum ClickEventEnum
        {
            PublishMessage,
            GotoDetail
        }

        public void HandleListResultClick(int? positionClicked)
        {
            // The Param constructor never sets ClickEvent, so unless a caller assigns it, it is
            // PublishMessage, the first enum member.
            if (Parameters.ClickEvent == ClickEventEnum.PublishMessage)
            {
                // A null position publishes a null customer. Otherwise the index points into the
                // rows while advanced search is active, with the full record loaded by IdCliente,
                // or into ClientiList when it is not.
                Cliente cliente = positionClicked != null ? (AdvancedSearchActive ? GetClienteFromAdvancedSearchCliente(_advancedSearchList[positionClicked.Value]) : ClientiList[positionClicked.Value]) : null;
                if (cliente != null)
                {
                    AssignGeolocalizedAddressIfSpeedParty(cliente);
                }
                MessengerInstance.Publish(new ChooseClienteMessage(this, cliente));
                if (Parameters.IsSpeedParty)
                {
                    GoBack();
                }

                // On Android the view is closed after every published choice, whether or not it is
                // a speed party.
                if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
                {
                    Close(this);
                }
            }
            else if (Parameters.ClickEvent == ClickEventEnum.GotoDetail)
            {
                if (positionClicked != null)
                {
                    // Rows carry IdCliente and full records carry Id; either one opens the same
                    // detail page.
                    var clienteId = AdvancedSearchActive ? _advancedSearchList[positionClicked.Value].IdCliente : ClientiList[positionClicked.Value].Id;
                    ClienteDetailViewModel.Param param = new ClienteDetailViewModel.Param(clienteId);
                    this.ShowViewModel<ClienteDetailViewModel, ClienteDetailViewModel.Param>(param);
                }
            }
        }
        public void CheckClienteAlreadyExistsAndCreateCliente(Cliente clienteFromSystemPicker)
        {
            StaticConf.EntityEditPageMode FragmentMode;
            Cliente cliente;
            // Existence is judged only by mobile number. When a match is found, the stored record
            // is opened for editing instead of the picker's data, and an info alert shows for
            // three seconds.
            var clienteAlreadyExists = Db.ClienteRepo.ClienteAlreadyExists(clienteFromSystemPicker.Cellulare);
            if (clienteAlreadyExists != null)
            {
                FragmentMode = StaticConf.EntityEditPageMode.EDIT;
                OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.ChooseClienteViewModel_ClienteGiaPresente, LanguageKeys.MessageType.Info, new TimeSpan(0, 0, 3));
            }
            else
            {
                FragmentMode = StaticConf.EntityEditPageMode.NEW;
            }

            if (clienteAlreadyExists != null)
                cliente = clienteAlreadyExists;
            else
                cliente = clienteFromSystemPicker;

            var createEditClienteViewModelParams = new CreateEditClienteViewModel.Params(cliente, FragmentMode, isFromSpeedParty: Parameters.IsFromSpeedParty);
            ShowViewModel<CreateEditClienteViewModel, CreateEditClienteViewModel.Params>(createEditClienteViewModelParams);
        }

        public void GoToCreateNewClientPage(Cliente cliente)
        {
            CreateEditClienteViewModel.Params param = new CreateEditClienteViewModel.Params(cliente, StaticConf.EntityEditPageMode.NEW, isFromSpeedParty: Parameters.IsFromSpeedParty);
            ShowViewModel<CreateEditClienteViewModel, CreateEditClienteViewModel.Params>(param);
        }

        public void GoToSearchWithFacebookPage()
        {
        }

        public void GoToSearchPhoneContactsPage()
        {
            // Only raises the callback; nothing happens if the view has not set
            // OpenSystemContactPicker.
            OpenSystemContactPicker?.Invoke();
        }

        public void GoSearchClientiAdvanced()
        {
            // Subscribing before navigating lets the filter page's result message be caught;
            // Configuration carries the last applied filters, or null after advanced search was
            // turned off.
            SubscribeAdvancedSearchResults();
            AdvancedSearchViewModel.Param param = new AdvancedSearchViewModel.Param(Configuration);
            ShowViewModel<AdvancedSearchViewModel, AdvancedSearchViewModel.Param>(param);
        }

        public void SubscribeAdvancedSearchResults()
        {
            // Each call replaces the stored token. The handler keeps the configuration for the
            // next visit, switches to advanced mode, and takes the message's list itself as the
            // backing list.
            FiltersAppliedMessageToken = MessengerInstance.Subscribe<ClientiFiltersAppliedMessage>(obj =>
            {
                Configuration = obj.configuration;
                AdvancedSearchActive = true;
                _advancedSearchList = obj.ClientiList;
                OnAdvancedSearchFinished?.Invoke(obj.ClientiList);
            });
        }

        public void GoBack()
        {
            Close(this);
        }

        public Cliente GetClienteFromAdvancedSearchCliente(AdvancedSearchClienteModel advancedSearchClient)
        {
            // One repository read per call; SetAdvancedSearchResult makes one call for each row.
            var cliente = Db.ClienteRepo.Get(advancedSearchClient.IdCliente);
            return cliente;
        }

        public void CreateSpeedPartyFromAdvancedSearchCliente(AdvancedSearchClienteModel chooosedClient)
        {
            // Used by the single-result dialog: it publishes and closes like a PublishMessage
            // click but skips the address geolocation step.
            var cliente = GetClienteFromAdvancedSearchCliente(chooosedClient);
            MessengerInstance.Publish(new ChooseClienteMessage(this, cliente));
            if (Parameters.IsSpeedParty)
            {
                GoBack();
            }
        }

        public void ChangeClientList(List<Cliente> newClients)
        {
            // Replaces the reference; the previous list object is left as it was.
            this.ClientiList = newClients;
        }

        /// <summary>
        /// ClickEvent, PreloadList, DrawFabButton and ShowNoClient can only be set after
        /// construction and start as PublishMessage and false, while ShowToolbarMenu starts as
        /// true.
        /// </summary>
        public class Param : VQMvxParams
        {
            public Param(string toolbarTitle,
                string title,
                string searchHint,
                string searchDescription,
                bool closeOnSelected = false,
                bool isSpeedParty = false,
                List<AdvancedSearchClienteModel> speedPartySearchResult = null,
                bool isFromSpeedParty = false,
                Microsoft.Maui.Devices.Sensors.Location location = null)
            {
                ToolbarTitle = toolbarTitle;
                Title = title;
                SearchHint = searchHint;
                SearchDescription = searchDescription;
                CloseOnSelected = closeOnSelected;
                IsSpeedParty = isSpeedParty;
                // speedPartySearchResult becomes the preload list that Init sorts by distance.
                AdvancedSearchClientePreloadList = speedPartySearchResult;
                IsFromSpeedParty = isFromSpeedParty;
                Location = location;
            }
            public string ToolbarTitle { get; set; }
            public string Title { get; set; }
            public string SearchHint { get; set; }
            public string SearchDescription { get; set; }
            public bool CloseOnSelected { get; set; }
            public ClickEventEnum ClickEvent { get; set; }
            public bool PreloadList { get; set; }
            public bool ShowToolbarMenu { get; set; } = true;
            public bool DrawFabButton { get; set; }
            public bool ShowNoClient { get; set; }
            public bool IsSpeedParty { get; set; }
            public bool IsFromSpeedParty { get; set; }
            /// <summary>
            /// Get-only, so the location can come only through the constructor;
            /// AssignGeolocalizedAddressIfSpeedParty reads it.
            /// </summary>
            public Microsoft.Maui.Devices.Sensors.Location Location { get; }
            public List<AdvancedSearchClienteModel> AdvancedSearchClientePreloadList { get; set; }

        }
    }
}
