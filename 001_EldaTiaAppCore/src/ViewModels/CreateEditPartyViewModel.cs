/*
 * Drives the screen that creates or edits a party held by a host customer (PadronaDiCasa). Init
 * only takes the data context. Activate builds the party on its first run: in EDIT it loads the
 * party, its host and the week list; otherwise it creates a party for week "CURRENT", with a start
 * time and place prefilled for a speed party. SaveChanges validates the party, then either inserts
 * it plus a participant row linking the host, or updates it, reporting each outcome through alerts
 * and closing the screen on success. Reverse geocoding of the device position can replace
 * PartyItem with the geocoded party.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;

namespace EldaTia.App.Core.ViewModels
{
    public class CreateEditPartyViewModel : JustLocationViewModelBase<CreateEditPartyViewModel.Params>
    {
        private IModelsUtilities ModelsUtilities { get; set; }

        /// <summary>
        /// Hash of start time, place and notes taken at the first EDIT load, through getPartyHash.
        /// </summary>
        public int partyHash = 0;

        /// <summary>
        /// Filled in EDIT from PartyRepo.GetLastSettimane(0), and stays empty for new parties.
        /// </summary>
        public List<string> SettimaneList = new List<string>();
        string _errorTitle;
        string _errorMessage;

        public Action OnReverseGeocodeSuccess = null;

        public Party PartyItem { get; set; }
        public Cliente PadronaDiCasa { get; set; }

        /// <summary>
        /// SpeedPartyPosition is not set by the constructor. SaveChanges uses it as the place of a
        /// new speed party only while Luogo is still null.
        /// </summary>
        public class Params : VQMvxParams
        {
            public Guid PartyId = Guid.Empty;
            public Cliente PadronaDiCasa;
            public StaticConf.EntityEditPageMode EditMode { get; set; }
            public bool IsSpeedParty { get; set; }
            public string SpeedPartyPosition { get; set; }

            public Params(Cliente padronaDiCasa, Guid partyId, StaticConf.EntityEditPageMode editMode, bool isSpeedParty = false)
            {
                PadronaDiCasa = padronaDiCasa;
                PartyId = partyId;
                EditMode = editMode;
                IsSpeedParty = isSpeedParty;
            }
        }
        private IDB db;

        public CreateEditPartyViewModel(IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
        }

        protected override void Init(CreateEditPartyViewModel.Params parameter)
        {
            db = DBEngine.ApplicationDataContext.CtxV2Extender;
        }

        public override void Activate()
        {
            base.Activate();
            // Removing the handler before adding it keeps a single subscription when Activate runs
            // more than once; Dispose removes it for good.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;

            // The party is loaded in Activate and not in Init, on the first activation only, so
            // edits are kept when the screen is activated again.
            if (PartyItem == null && Parameters.EditMode == StaticConf.EntityEditPageMode.EDIT)
            {
                PartyItem = db.PartyRepo.Get(Parameters.PartyId);
                // A party with no ClienteId gets a blank host, as in the party list, so the screen
                // can still show her name and initials.
                if (PartyItem.ClienteId.HasValue)
                {
                    PadronaDiCasa = db.ClienteRepo.Get(PartyItem.ClienteId.Value);
                }
                else
                {
                    PadronaDiCasa = new Cliente();
                }
                // Load-time baseline, taken after both the party and the host are set.
                partyHash = getPartyHash();
                SettimaneList = db.PartyRepo.GetLastSettimane(0);
            }
            else if (PartyItem == null)
            {
                // A new party gets a fresh Id and week "CURRENT", and the host comes from the
                // parameters.
                PartyItem = new DataModels.Party();
                PartyItem.Id = Guid.NewGuid();
                PartyItem.Settimana = "CURRENT";
                PadronaDiCasa = Parameters.PadronaDiCasa;
                if (Parameters.IsSpeedParty)
                {
                    PartyItem.DataOraInizio = DateTime.Now;
                    // The place starts as the host's city, so the SpeedPartyPosition fallback in
                    // SaveChanges applies only if this is null.
                    PartyItem.Luogo = PadronaDiCasa.Citta;
                }
            }

            // Cleared on every activation, so Refresh shows no error dialog unless they are set
            // again.
            _errorTitle = null;
            _errorMessage = null;
        }

        public override void Dispose()
        {
            base.Dispose();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
        }

        public override void Refresh()
        {
            base.Refresh();

            if (!string.IsNullOrEmpty(_errorTitle))
            {
                OnDefaultMessage?.Invoke(_errorTitle, _errorMessage, AppResources.GenericMultiFile_Ok, null, () => GoBack(), null);
            }
        }

        public string GetPadronaInitials()
        {
            return StringHelper.GetClienteInitials(PadronaDiCasa.Nome, PadronaDiCasa.Cognome);
        }

        #region Public Methods

        /// <summary>
        /// Returns nothing; the outcome reaches the view only through alerts and navigation. For a
        /// new party it stamps the owner codes and links the host before inserting.
        /// </summary>
        public void SaveChanges()
        {
            if (ModelsUtilities.IsPossibleSave(PartyItem))
            {
                if (Parameters.EditMode == StaticConf.EntityEditPageMode.NEW)
                {
                    PartyItem.CodAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda;
                    PartyItem.CodInc = AppManager.Instance.SyncPropertiesJust.CodIncaricata;
                    PartyItem.ClienteId = PadronaDiCasa.Id;
                    if (Parameters.IsSpeedParty && PartyItem.Luogo == null)
                    {
                        PartyItem.Luogo = Parameters.SpeedPartyPosition;
                    }
                    // Takes the data context again if db has not been set yet.
                    if (this.db == null)
                    {
                        this.db = DBEngine.ApplicationDataContext.CtxV2Extender;
                    }
                    var result = this.db.PartyRepo.Insert(PartyItem);
                    // The host is added as a participant only after the party insert reports one
                    // row. If the participant insert fails, the party row stays stored and the
                    // screen stays open.
                    if (result == 1)
                    {
                        //Ora si associa la padrona di casa con la sottotabella delle partecipanti
                        PartyPartecipante partecipante = new PartyPartecipante();
                        partecipante.PartyId = PartyItem.Id;
                        partecipante.ClienteId = PadronaDiCasa.Id;
                        var resultPartecipante = this.db.PartyPartecipanteRepo.Insert(partecipante);
                        if (resultPartecipante == 1)
                        {
                            this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditPartyViewModel_NuovoPartyCreato, LanguageKeys.MessageType.Success);
                            GoBack();
                            // Once this screen is closed, the new party's detail page is opened.
                            GoToPartyDetailPage();
                        }
                        else
                        {
                            this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditPartyViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                        }
                    }
                    else
                    {
                        this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditPartyViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                    }
                }
                else //EDIT
                {
                    // An edit closes the screen only when the update reports one row.
                    var result = this.db.PartyRepo.Update(PartyItem);
                    if (result == 1)
                    {
                        this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditPartyViewModel_DatiAggiornati, LanguageKeys.MessageType.Success);
                        GoBack();
                    }
                    else
                    {
                        this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditPartyViewModel_ProblemWithStoring, LanguageKeys.MessageType.Error);
                    }
                }
            }
            else
            {
                this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.CreateEditPartyViewModel_CheckFieldsBeforeSave, LanguageKeys.MessageType.Error);
            }
        }
        #endregion

        /// <summary>
        /// Joins three values with no separator; null fields give empty text, and DateOraInizio is
        /// formatted in the current culture.
        /// </summary>
        public int getPartyHash()
        {
            var hashSource = $"{PartyItem.DataOraInizio}{PartyItem.Luogo}{PartyItem.Note}";
            return hashSource.GetHashCode();
        }

        #region privatemethods


        private void GoToPartyDetailPage()
        {
            PartyDetailViewModel.Param parameters = new PartyDetailViewModel.Param(PartyItem.Id);
            this.ShowViewModel<PartyDetailViewModel, PartyDetailViewModel.Param>(parameters);
        }

        private void GoBack()
        {
            this.Close(this);
        }

        #endregion
        #region Methods in Touch

        /// <summary>
        /// Shows the loading indicator and asks for the location with a GPS check;
        /// DoLocationSuccess continues the flow, and ReverseGeocodingFinished ends the loading.
        /// </summary>
        public async Task GetCurrentPositionAndStartReverseGeocode()
        {
            OnLoadingStart?.Invoke();
            await InvokeOnMainThreadAsync(async () =>
            {
                await GetCurrentLocationWithCheckGpsAsync();
            });
        }

        protected override void DoLocationSuccess(object sender, Microsoft.Maui.Devices.Sensors.Location e)
        {
            base.DoLocationSuccess(sender, e);

            // Reverse geocoding runs on a background task for this party and reports through
            // ReverseGeocodingFinished.
            var geolocate = new Geolocate(PartyItem);
            geolocate.OnReverseGeocodingPartyFinished += ReverseGeocodingFinished;
            Task.Run(async () => await geolocate.startReverseGeocoding(e));
        }

        /// <summary>
        /// Ends loading in both outcomes. On success, PartyItem is replaced by the party object
        /// that Geolocate returns.
        /// </summary>
        private void ReverseGeocodingFinished(bool success, Party party)
        {
            OnLoadingEnd?.Invoke();
            if (success)
            {
                PartyItem = party;
                this.OnReverseGeocodeSuccess?.Invoke();
            }
            else
            {
                this.OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.CreateEditPartyViewModel_ProblemWithLocation, LanguageKeys.MessageType.Error);
            }
        }

        #endregion
    }
}
