/*
 * Drives the page that creates or edits an event. Init loads an existing event, its type and its
 * hotel from local repositories, or starts a blank event. Activate checks that hotel activations
 * and event types are synced. It then builds the pick lists and starts a background location
 * lookup. Refresh shows any error that was found and closes the page. SaveChanges validates the
 * event, stamps new ones, saves and reports. Error state lives in three fields: Init and
 * CheckContextTableSynced set them, and Activate and Refresh read them.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using static EldaTia.App.Core.Repositories.DBRepository;
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class EventDetailEditViewModel : JustLocationViewModelBase<EventDetailEditViewModel.Params>
    {
        #region Properties
        private IModelsUtilities ModelsUtilities { get; set; }
        public IWebApiConfigurations WebApiConfigurations { get; }
        public Evento EventItem { get; set; }
        public Hotels HotelItem { get; set; }
        public List<Hotels> HotelsList { get; set; }
        public TipoEvento EventTypeItem { get; set; }
        public List<TipoEvento> EventsTypesList { get; set; }
        /// <summary>
        /// Null when the "Home" configuration or its DefaultHotel is missing.
        /// </summary>
        private DefaultHotelModel EventiDefaultHotel => WebApiConfigurations.GetValue<HomeDataModel>("Home")?.DefaultHotel;
        /// <summary>
        /// Init sets this when the edited event has no type. CheckContextTableSynced turns it into
        /// the error message.
        /// </summary>
        private bool _isThereDataError = false;
        private string _errorTitle;
        private string _errorMessage;
        /// <summary>
        /// Needs EventItem to be set. The check is true when the event's hotel is the configured
        /// default hotel. With no default configured, the fallback "ZZZZZ" is compared instead,
        /// which is the same code that AddDefaultHotel uses.
        /// </summary>
        public bool IsNoteVisible => (EventItem.COD_HOTEL == (EventiDefaultHotel?.CodHotel ?? "ZZZZZ"));
        #endregion

        #region Constructors
        public EventDetailEditViewModel(IModelsUtilities iModelsUtilities, IWebApiConfigurations iwebApiConfigurations) : base()
        {
            this.ModelsUtilities = iModelsUtilities;
            this.WebApiConfigurations = iwebApiConfigurations;
        }
        #endregion

        #region Base Methods 
        protected override void Init(Params parameter)
        {
            _isThereDataError = false;
            if (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
            {
                EventItem = DBEventoRepo.GetItem(Parameters.codAzi, Parameters.codEvento);

                var codEventType = EventItem.COD_TIPO;
                // An event whose type is Guid.Empty is treated as broken data. Init returns early,
                // leaving EventTypeItem and HotelItem unset and the title and note untruncated.
                if (codEventType != Guid.Empty)
                {
                    EventTypeItem = DBTipoEventoRepo.GetItem(EventItem.COD_TIPO);
                }
                else
                {
                    _isThereDataError = true;
                    return;
                }

                // Title and note are cut to 100 and 250 characters before editing.
                EventItem.TITOLO = StringHelper.Truncate(EventItem.TITOLO, 100);
                EventItem.NOTE = StringHelper.Truncate(EventItem.NOTE, 250);
                
                // An event on the default hotel gets a built default entry instead of a repository
                // lookup.
                HotelItem = IsNoteVisible ?
                                DBHotelsRepo.CreateDefaultHotel(Parameters.codAzi, EventItem.COD_HOTEL, AppResources.EventDetailEditViewModel_DefaultHotelDescription) :
                                DBHotelsRepo.GetItem(Parameters.codAzi, EventItem.COD_HOTEL);
            }
            else
            {
                // A new event gets only its company code here; SaveChanges fills in the rest.
                EventItem = new Evento();
                EventItem.COD_AZI = AppManager.Instance.SyncPropertiesJust.CodAzienda;
            }
        }

        /// <summary>
        /// Appends the built default-hotel entry to HotelsList, so HotelsList must already be
        /// assigned. A null code falls back to "ZZZZZ", the same as IsNoteVisible.
        /// </summary>
        private void AddDefaultHotel(string codAzi, string codHotel)
        {
            codHotel ??= "ZZZZZ";
            HotelsList.Add(DBHotelsRepo.CreateDefaultHotel(codAzi, codHotel, AppResources.EventDetailEditViewModel_DefaultHotelDescription));

        }

        public override void Activate()
        {
            base.Activate();
            // Dispose removes this handler again.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;

            // The error fields are reset before the check, so an error from an earlier activation
            // does not carry over.
            _errorTitle = null;
            _errorMessage = null;
            CheckContextTableSynced();
            if (string.IsNullOrEmpty(_errorTitle))
            {
                HotelsList = DBHotelsRepo.GetActiveHotelsItems(EventItem.DATA).ToList();
                AddDefaultHotel(EventItem.COD_AZI, EventiDefaultHotel?.CodHotel);
                EventsTypesList = DBTipoEventoRepo.GetItems().ToList();

                // The location lookup is fire-and-forget, so activation is not held up.
                // CurrentLocation can still be null when SaveChanges runs, and SaveChanges checks
                // for that.
                _ = Task.Run(() =>
                {
                    GetPosition();
                });
            }
            else
            {
                // Empty lists are set when the context tables fail the check. Refresh then shows
                // the error and closes the page.
                HotelsList = [];
                EventsTypesList = [];
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;

        }

        public override void Refresh()
        {
            base.Refresh();
            // Shows the error found during Activate. Pressing OK closes the page.
            if (!string.IsNullOrEmpty(_errorTitle))
            {
                OnDefaultMessage?.Invoke(_errorTitle, _errorMessage, TextSource.GetText("Ok"), null, () => GoBack());
            }
        }
        #endregion

        #region Other Methods

        /// <summary>
        /// Rebuilds the hotel list for the event's current date and returns the index of the
        /// selected hotel in it. The loop has no break, so the last match wins. For example, with
        /// the list [A, B, default] and COD_HOTEL "B", it returns 1. If the hotel is no longer
        /// listed, the method returns -1 and clears COD_HOTEL.
        /// </summary>
        public int ReloadActiveHotelsList()
        {
            // new active hotels
            HotelsList = DBHotelsRepo.GetActiveHotelsItems(EventItem.DATA).ToList();

            // default hotel
            AddDefaultHotel(EventItem.COD_AZI, EventiDefaultHotel?.CodHotel);

            // current choice position
            var codHotel = EventItem.COD_HOTEL;
            var index = -1;
            for (int i = 0; i < HotelsList.Count; i++)
            {
                if (string.Equals(HotelsList[i].COD_HOTEL, codHotel))
                {
                    index = i;
                }
            }

            if (index == -1)
            {
                EventItem.COD_HOTEL = null;
            }

            return index;
        }

        public void SaveChanges()
        {
            string messageTitle = TextSource.GetText("Info");

            if (ModelsUtilities.IsPossibleSave(EventItem))
            {
                // Only new events get the company, the assignee, the creation time and, if known,
                // the last position. Edits instead clear SINCRONIZZATO_IL.
                if (Parameters.EditMode == StaticConf.EntityEditPageMode.NEW)
                {
                    EventItem.COD_AZI = AppManager.Instance.SyncPropertiesJust.CodAzienda;
                    EventItem.COD_AZ = AppManager.Instance.SyncPropertiesJust.CodIncaricata;
                    EventItem.CREATO_IL = DateTime.Now.ToLocalTime();

                    // last position
                    if (CurrentLocation != null) {
                        EventItem.ULTIMA_LATITUDINE = Convert.ToDecimal(CurrentLocation.Latitude);
                        EventItem.ULTIMA_LONGITUDINE = Convert.ToDecimal(CurrentLocation.Longitude);
                    }
                    
                }
                else
                {
                    EventItem.SINCRONIZZATO_IL = null;
                }

                // salvataggio
                var cod = DBEventoRepo.SaveItem(EventItem);

                // A null or empty key from SaveItem counts as a failed save, and the page stays
                // open. On success the key is stored back on the event before the page closes.
                if (cod != null && cod != Guid.Empty)
                {
                    EventItem.COD_EVENTO = cod;

                    if (Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
                    {
                        OnAlertMessage?.Invoke(messageTitle, TextSource.GetText("DatiAggiornati"), LanguageKeys.MessageType.Success);
                    }
                    else
                    {
                        OnAlertMessage?.Invoke(messageTitle, TextSource.GetText("NuovoEventoCreato"), LanguageKeys.MessageType.Success);
                    }

                    GoBack();
                }
                else
                {
                    OnAlertMessage?.Invoke(messageTitle, TextSource.GetText("ProblemWithStoring"), LanguageKeys.MessageType.Error);
                }
            }
            else
            {
                // After failed validation, a title longer than 2 characters gets the generic
                // field-check message. A title of "ab" gets the title-length message instead.
                if (EventItem.TITOLO.Length > 2)
                {
                    OnAlertMessage?.Invoke(messageTitle, TextSource.GetText("CheckFieldsBeforeSave"), LanguageKeys.MessageType.Info);
                }
                else
                {
                    OnAlertMessage?.Invoke(messageTitle, TextSource.GetText("TitleLenghtCheck"), LanguageKeys.MessageType.Info);
                }

            }
        }

        /// <summary>
        /// Empty hotel-activation or event-type tables take precedence over the event data error,
        /// because the data error is reported only when both tables have rows.
        /// </summary>
        private void CheckContextTableSynced()
        {
            IEnumerable<HotelsAttivazioni> hotelActivations = DBHotelsAttivazioniRepo.GetItems();
            IEnumerable<TipoEvento> eventTypes = DBTipoEventoRepo.GetItems();

            if (hotelActivations.Count() == 0 || eventTypes.Count() == 0)
            {
                _errorTitle = TextSource.GetText("Info");
                _errorMessage = TextSource.GetText("CannotEditContextTables");
            }
            else
            {
                if (_isThereDataError)
                {
                    _errorTitle = TextSource.GetText("Error");
                    _errorMessage = TextSource.GetText("EventDataError");
                }
            }
        }

        private void GoBack()
        {
            Close(this);
        }

        /// <summary>
        /// The location request runs on the main thread and is awaited there; the caller does not
        /// wait for it.
        /// </summary>
        private async void GetPosition()
        {

            await base.InvokeOnMainThreadAsync(async () => {
                await GetCurrentLocationAsync();
            }, true);
        }

        #endregion

        /// <summary>
        /// Navigation arguments carrying the company code, the event key and the page mode. Init
        /// reads the event key only in EDIT mode.
        /// </summary>
        public class Params : VQMvxParams
        {
            #region Properties
            public string codAzi = string.Empty;
            public Guid codEvento = Guid.Empty;
            public StaticConf.EntityEditPageMode EditMode { get; set; }
            #endregion

            public Params(string codAzi, Guid codEvento, StaticConf.EntityEditPageMode editMode)
            {
                this.codAzi = codAzi;
                this.codEvento = codEvento;
                this.EditMode = editMode;
            }
        }
    }
}
