/*
 * Shows one Individuazioni record passed in through Params and records what was done about it.
 * Init stores the record, Activate fetches the database context, and Refresh reloads the record's
 * notes and distances on a background task before raising OnUIUpdate. The outcome and assignment
 * commands subscribe to NavigationService.DidClose and open a child screen. When that screen
 * closes with a confirmed result, the record is updated and saved through
 * ExecuteChangeIndiStatusAsync, which flags Params.isRefresh and closes this view. The appointment
 * and party commands first turn the record into a Cliente using the DB context, so they rely on
 * Activate having run.
 */
using EldaTia.App.Core.Models;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using static EldaTia.App.Core.Config.LanguageKeys;
using EldaTia.App.Core.Interfaces;
using AnalyticsTrack.SDK.Enums;
using EldaTia.App.Core.Messages;
using EldaTia.App.Core.DataModels;
using static EldaTia.App.Core.Config.StaticConf;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using Newtonsoft.Json;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Every command that uses IndividuazioniItem works on the single record received in Params.
    /// After any successful status save the view closes itself, leaving Parameters.isRefresh set to
    /// true for whoever reads it.
    /// </summary>
    public class IndiDetailViewModel: JustLocationViewModelBase<IndiDetailViewModel.Params>
    {
        #region VARIABLES
        /// <summary>
        /// Backing fields for the command properties. Each command is created the first time its
        /// property is read and then reused, so bindings always get the same instance.
        /// </summary>
        private MvxCommand<IndividuazioniNotes> _commandDeleteNota;
        private MvxCommand<string> _commandSaveNota;
        private MvxCommand<IndividuazioniNotes> _commandShowNota;
        private MvxCommand<Individuazioni> _commandShowDetailMap;
        private MvxCommand<Individuazioni> _commandShowAssegnaCapogruppo;
        private MvxCommand<Individuazioni> _commandCreaParty;
        private MvxCommand<Individuazioni> _commandCreaAppuntamento;       
        private MvxCommand<Individuazioni> _commandNullaDiFatto;
        private MvxCommand<Individuazioni> _commandTroppoLontano;
        private MvxCommand<Individuazioni> _commandMettInAttesa;
        private MvxCommand<Individuazioni> _commandSaveDataContatto;
        /// <summary>
        /// Both child-result handlers set this to true just before saving the status change, and
        /// through the property setter bound views are notified.
        /// </summary>
        private bool _isInClosure;
        private bool _isEvaluted;
        /// <summary>
        /// The record from Init. Notes and distances loaded by Refresh are attached to this same
        /// instance, and the note commands read its ID.
        /// </summary>
        private Individuazioni individuazione;
        /// <summary>
        /// Assigned in Activate. SaveClienteFromIndi reads ClienteRepo from it, so the appointment
        /// and party flows need Activate to have run before they are confirmed.
        /// </summary>
        private IDB DB;
        #endregion

        #region SERVICES AND STORES
        /// <summary>
        /// The container is asked again on every read of these properties; nothing is cached in the
        /// view model.
        /// </summary>
        public IDataStore<Individuazioni> DataStoreIndi
        => MvvmCross.Mvx.IoCProvider.Resolve<IDataStore<Individuazioni>>();

        public IDataStore<IndividuazioniNotes> DataStoreNotes
        => MvvmCross.Mvx.IoCProvider.Resolve<IDataStore<IndividuazioniNotes>>();

        public IDataStore<IndividuazioniAssign> DataStoreDistance
       => MvvmCross.Mvx.IoCProvider.Resolve<IDataStore<IndividuazioniAssign>>();
        #endregion

        #region PROPERTIES
        /// <summary>
        /// SetProperty stores the value and raises a change notification only when the new value
        /// differs from the old one.
        /// </summary>
        public bool isInClosure
        {
            get { return _isInClosure; }
            set { SetProperty(ref _isInClosure, value); }
        }
        public bool isEvaluted
        {
            get { return _isEvaluted; }
            set { SetProperty(ref _isEvaluted, value); }
        }
        #endregion

        #region COMMANAD PROPERTY 
        /// <summary>
        /// The async lambda awaits the navigation inside the command, but the command's execution
        /// returns to its caller at the first await that yields.
        /// </summary>
        public MvxCommand<Individuazioni> ShowAssegnaCapougruppo
        {
            get
            {
                _commandShowAssegnaCapogruppo = _commandShowAssegnaCapogruppo ??
                         new MvxCommand<Individuazioni>(async (Individuazioni obj) => await ExecureShowAssegnaCapogruppo(obj));
                return _commandShowAssegnaCapogruppo;
            }
        }
        public MvxCommand<Individuazioni> CreaParty
        {
            get
            {
                _commandCreaParty = _commandCreaParty ??
                         new MvxCommand<Individuazioni>(ExecuteCreaParty);
                return _commandCreaParty;
            }
        }
        public MvxCommand<Individuazioni> CreaAppuntamento
        {
            get
            {
                _commandCreaAppuntamento = _commandCreaAppuntamento ??
                         new MvxCommand<Individuazioni>(ExecuteCreaAppuntamento);
                return _commandCreaAppuntamento;
            }
        }       
        public MvxCommand<Individuazioni> NullaDiFatto
        {
            get
            {
                _commandNullaDiFatto = _commandNullaDiFatto ??
                         new MvxCommand<Individuazioni>(ExecuteNullaDiFatto);
                return _commandNullaDiFatto;
            }
        }
        public MvxCommand<Individuazioni> TroppoLontano
        {
            get
            {
                _commandTroppoLontano = _commandTroppoLontano ??
                         new MvxCommand<Individuazioni>(ExecuteTroppoLontano);
                return _commandTroppoLontano;
            }
        }
        public MvxCommand<Individuazioni> MettiInAttesa
        {
            get
            {
                _commandMettInAttesa = _commandMettInAttesa ??
                         new MvxCommand<Individuazioni>(ExecuteMettiInAttesa);
                return _commandMettInAttesa;
            }
        }
        /// <summary>
        /// Receives the note object itself; ExecuteDeleteNota deletes it by its ID.
        /// </summary>
        public MvxCommand<IndividuazioniNotes> DeleteNota
        {
            get
            {
                _commandDeleteNota = _commandDeleteNota ??
                         new MvxCommand<IndividuazioniNotes>(ExecuteDeleteNota);
                return _commandDeleteNota;
            }
        }
        public MvxCommand<Individuazioni> ShowDetailMap
        {
            get
            {
                _commandShowDetailMap = _commandShowDetailMap ??
                         new MvxCommand<Individuazioni>(ExecuteShowDetailMap);
                return _commandShowDetailMap;
            }
        }
        /// <summary>
        /// Takes only the raw note text; the note object is built in ExecuteSaveNota.
        /// </summary>
        public MvxCommand<string> SaveNota
        {
            get
            {
                _commandSaveNota = _commandSaveNota ??
                         new MvxCommand<string>(ExecuteSaveNota);
                return _commandSaveNota;
            }
        }       
        public MvxCommand<Individuazioni> SaveDataContatto
        {
            get
            {
                _commandSaveDataContatto = _commandSaveDataContatto ??
                         new MvxCommand<Individuazioni>(ExecuteSaveDataContatto);
                return _commandSaveDataContatto;
            }
        }
        /// <summary>
        /// A null argument opens the note editor in NEW mode, and any other note opens it in EDIT
        /// mode.
        /// </summary>
        public MvxCommand<IndividuazioniNotes> ShowNota
        {
            get
            {
                _commandShowNota = _commandShowNota ??
                         new MvxCommand<IndividuazioniNotes>(ExecuteShowNota);
                return _commandShowNota;
            }
        }
        #endregion
        /// <summary>
        /// The injected service is used both for Navigate and for the DidClose subscriptions that
        /// carry child-screen results back here.
        /// </summary>
        public IndiDetailViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }
        #region RECEIVERS

        /// <summary>
        /// Runs on a background task. It builds a note linked to the record, with a Type code
        /// chosen by the outcome, and stores it. It then applies the outcome and saves the record.
        /// Because the note is stored first, it stays stored even if the later status save fails.
        /// </summary>
        private void OnIndiEsitoMessage(IndiEsitoMessage obj)
        {
            Task.Run(async () =>
            {
                var indi = obj.Individuazione;
                var note = new IndividuazioniNotes()
                {
                    ID = Guid.NewGuid().ToString(),
                    IndividuazioneID = indi.ID,
                    CreatedDate = DateTime.Now,
                    Note = obj.Notes,
                };
               
                // Outcomes not listed here leave the note's Type as the object initializer left
                // it.
                switch (obj.IndiEsito)
                {
                    case IndividuazioniEsito.NullaDiFatto:
                        note.Type = "NULLADF";
                        break;
                    case IndividuazioniEsito.TroppoLontana:
                        note.Type = "LONTANA";
                        break;
                    case IndividuazioniEsito.InAttesa:
                        note.Type = "ATTESA";
                        break;
                }
                await DataStoreNotes.AddItemAsync(note);

                // Only a waiting outcome carries a recontact date. For the other outcomes the
                // record keeps whatever RecontactDate it already had.
                if (obj.IndiEsito == IndividuazioniEsito.InAttesa)
                {
                    indi.RecontactDate = obj.RecontactDate;
                }
                isInClosure = true;
                // The outcome must be set before saving, so that the persisted record carries it.
                indi.SetEsito(obj.IndiEsito);
                await ExecuteChangeIndiStatusAsync(indi);
            });
        }
        /// <summary>
        /// No note is written for an assignment. The child screen returns the record it worked on,
        /// and only the closure flag and the save happen here.
        /// </summary>
        private void OnAssegnazioneCapogruppoReceived(AssegnazioneCapogruppoMessage obj)
        {
            Task.Run(async () =>
            {
                isInClosure = true;
                await ExecuteChangeIndiStatusAsync(obj.Individuazione);
            });
        }
        #endregion

        #region PROPERTIES
        public Individuazioni IndividuazioniItem => individuazione;
        public IMvxNavigationService NavigationService { get; }
        #endregion

        #region LIFE CYCLE

        /// <summary>
        /// Copies the passed record into the field that IndividuazioniItem returns. The Params
        /// object itself stays reachable as Parameters, whose isRefresh flag is set later on a
        /// successful save.
        /// </summary>
        protected override void Init(IndiDetailViewModel.Params parameter)
        {
            individuazione = parameter.IndiItem;
            base.Init(parameter);
        }

        /// <summary>
        /// Marshals the GPS-checking location lookup onto the main thread and awaits it. Being
        /// async void, its callers cannot await it or observe its exceptions.
        /// </summary>
        public async void GetCurrentPosition()
        {
            await InvokeOnMainThreadAsync(async () =>
            {             
                await GetCurrentLocationWithCheckGpsAsync();
            });
        }
       
        public override void Activate()
        {
            base.Activate();
            // The context is fetched on each activation and stored in DB for later client lookups
            // and inserts.
            DB = EldaTia.App.Core.DBEngine.ApplicationDataContext.CtxV2Extender;
        }
      
        #endregion
        #region EXECUTES

        /// <summary>
        /// Stamps the current time as the contact date, unless the record is already concluded, and
        /// saves it in the background. No result or error is reported back.
        /// </summary>
        private void ExecuteSaveDataContatto(Individuazioni obj)
        {
            Task.Run(async () =>
            {
                if (obj.State != IndividuazioniStato.Conclusa)
                {
                    obj.SetDataContatto(DateTime.Now);
                    await DataStoreIndi.UpdateItemAsync(obj);
                }
            });
        }       
        /// <summary>
        /// Each outcome command attaches OnCloseEsito before opening the note screen, and the
        /// handler detaches itself on the next close event. The last argument is the label for the
        /// recontact date, which only this outcome uses.
        /// </summary>
        private void ExecuteMettiInAttesa(Individuazioni obj)
        {
            NavigationService.DidClose += OnCloseEsito;
            ShowViewModel<IndiEsitoNoteViewModel, IndiEsitoNoteViewModel.Params>(new IndiEsitoNoteViewModel.Params(
                obj, 
                AppResources.IndiDetailViewModel_LabelInfoAttesa, 
                AppResources.IndiDetailViewModel_ButtonAttesa, 
                AppResources.IndiDetailViewModel_ConfirmExitAttesaTitle, 
                AppResources.IndiDetailViewModel_ConfirmExitAttesaText, 
                IndividuazioniEsito.InAttesa,
                AppResources.IndiDetailViewModel_LabelAttesaDateTitle));
        }
        /// <summary>
        /// Same flow as the waiting outcome, but it passes null for the date label because this
        /// outcome has no recontact date.
        /// </summary>
        private void ExecuteNullaDiFatto(Individuazioni obj)
        {
            NavigationService.DidClose += OnCloseEsito;
            ShowViewModel<IndiEsitoNoteViewModel, IndiEsitoNoteViewModel.Params>(new IndiEsitoNoteViewModel.Params(
               obj,
               AppResources.IndiDetailViewModel_LabelInfoNullaDiFatto,
               AppResources.IndiDetailViewModel_ButtonNullaDiFatto,
               AppResources.IndiDetailViewModel_ConfirmExitNullaDiFattoTitle,
               AppResources.IndiDetailViewModel_ConfirmExitNullaDiFattoText,
               IndividuazioniEsito.NullaDiFatto,
               null));
        }
        private void ExecuteTroppoLontano(Individuazioni obj)
        {
            NavigationService.DidClose += OnCloseEsito;
            ShowViewModel<IndiEsitoNoteViewModel, IndiEsitoNoteViewModel.Params>(new IndiEsitoNoteViewModel.Params(
               obj,
               AppResources.IndiDetailViewModel_LabelInfoTroppoLontano,
               AppResources.IndiDetailViewModel_ButtonTroppoLontano,
               AppResources.IndiDetailViewModel_ConfirmExitTroppoLontanoTitle,
               AppResources.IndiDetailViewModel_ConfirmExitTroppoLontanoText,
               IndividuazioniEsito.TroppoLontana,
               null));
        }

        /// <summary>
        /// UpdateItemAsync reports success as a bool. On true, isRefresh is flagged and the view
        /// closes. On false, an error alert is shown and the view stays open with the record's
        /// in-memory changes kept.
        /// </summary>
        private async Task ExecuteChangeIndiStatusAsync(Individuazioni indi)
        {
            if (await DataStoreIndi.UpdateItemAsync(indi))
            {
                Parameters.isRefresh = true;
                CloseCommand.Execute();
            }
            else
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info,
                                  AppResources.IndiDetailViewModel_ProblemWithStoring,
                                  MessageType.Error, null, null, null);
            }
        }
        private void ExecuteShowDetailMap(Individuazioni obj)
        => ShowViewModel<IndiMapViewModel, IndiMapViewModel.Params>(new IndiMapViewModel.Params(obj));
        /// <summary>
        /// The subscription is made before navigating so that the child's close event cannot be
        /// missed.
        /// </summary>
        private async Task ExecureShowAssegnaCapogruppo(Individuazioni obj)
        {
            NavigationService.DidClose += OnCloseAssegnezioneAG;
            await NavigationService.Navigate<IndiAssegnaViewModel,IndiAssegnaViewModel.Params> (new IndiAssegnaViewModel.Params(obj));
        }
        /// <summary>
        /// The handler removes itself whatever the event was, so each subscription handles exactly
        /// one DidClose event.
        /// </summary>
        private void OnCloseEsito(object sender, IMvxNavigateEventArgs e)
        {
            // Only a real close that was not cancelled counts. Close is checked so that
            // other navigation modes reaching this handler are ignored.
            if(e.Mode == NavigationMode.Close && !e.Cancel)
            {
                // The as-cast yields null when some other screen closed. In that case the event is
                // ignored, but the handler is still detached below.
                var viewmodel = e.ViewModel as IndiEsitoNoteViewModel;
                // isEvaluated stays false when the user leaves the note screen without confirming,
                // so nothing is saved.
                if(viewmodel != null && viewmodel.Parameters.isEvaluated)
                {
                    // manda messaggio di esito aggiornato
                    OnIndiEsitoMessage(new IndiEsitoMessage(this, viewmodel.Parameters.Individuazione,
                                                              viewmodel.Notes,
                                                              viewmodel.PausedDate,
                                                              viewmodel.Parameters.IndiEsito));
                }
            }
            NavigationService.DidClose -= OnCloseEsito;
        }
        /// <summary>
        /// Mirrors OnCloseEsito for the assignment screen: only a real, uncancelled close of
        /// IndiAssegnaViewModel with isAssigned true triggers the save, and the handler detaches
        /// itself either way.
        /// </summary>
        private void OnCloseAssegnezioneAG(object sender, IMvxNavigateEventArgs e)
        {
            if (e.Mode == NavigationMode.Close && !e.Cancel)
            {
                var viewmodel = e.ViewModel as IndiAssegnaViewModel;
                if (viewmodel != null && viewmodel.Parameters.isAssigned)
                {
                    OnAssegnazioneCapogruppoReceived(new AssegnazioneCapogruppoMessage(this, viewmodel.Parameters.Individuazione));
                }
            }
            NavigationService.DidClose -= OnCloseAssegnezioneAG;
        }
        /// <summary>
        /// Asks for confirmation first; the cancel callback does nothing. On confirm it gets or
        /// creates the client, sets the appointment outcome, and saves the status. It then opens
        /// the appointment editor in NEW mode for that client's Id.
        /// </summary>
        private void ExecuteCreaAppuntamento(Individuazioni obj)
        {
            OnDefaultMessage?.Invoke(AppResources.IndiDetailViewModel_ConfirmCreaAppuntamentoTitle,
                string.Format(AppResources.IndiDetailViewModel_ConfirmCreaAppuntamentoText, obj.DisplayName),
               AppResources.IndiDetailViewModel_Continua,
               TextSource.GetText("Annulla"),
               () => {
                   var cliente = SaveClienteFromIndi(obj);
                   // A null client means SaveClienteFromIndi has already shown an error alert, so
                   // the outcome is left untouched.
                   if (cliente == null) return;
                   obj.SetEsito(IndividuazioniEsito.FissatoAppuntamento);
                   Task.Run(async () =>
                   {
                       // The status save runs before the editor opens. On failure the alert is
                       // shown, but the editor is still opened afterwards.
                       await ExecuteChangeIndiStatusAsync(obj);
                       // Besides the client Id, the editor gets null, an empty Guid, NEW mode,
                       // false and a fixed Guid. The party flow differs from this one only in that
                       // Guid and the outcome it sets.
                       var param = new CreateEditAppuntamentoViewModel.Params(cliente.Id,
                           null,
                           Guid.Empty,
                           EntityEditPageMode.NEW,
                           false,
                           Guid.Parse("07be4a47-9c30-4883-8dbd-d133e0df354d"));
                       ShowViewModel<CreateEditAppuntamentoViewModel, CreateEditAppuntamentoViewModel.Params>(param);
                   });
               },
               () => {
               });
        }
        /// <summary>
        /// Same sequence as ExecuteCreaAppuntamento, but it sets the party outcome and passes a
        /// different fixed Guid to the editor.
        /// </summary>
        private void ExecuteCreaParty(Individuazioni obj)
        {
            OnDefaultMessage?.Invoke(AppResources.IndiDetailViewModel_ConfirmCreaPartyTitle,
                string.Format(AppResources.IndiDetailViewModel_ConfirmCreaPartyText, obj.DisplayName),
               AppResources.IndiDetailViewModel_Continua,
               TextSource.GetText("Annulla"),
               () => {
                   var cliente = SaveClienteFromIndi(obj); // crea cliente dall individuazione
                   if (cliente == null) return;
                   obj.SetEsito(IndividuazioniEsito.FissatoParty);
                   Task.Run(async () =>
                   {
                       await ExecuteChangeIndiStatusAsync(obj);
                       var param = new CreateEditAppuntamentoViewModel.Params(cliente.Id,
                           null,
                           Guid.Empty,
                           EntityEditPageMode.NEW,
                           false,
                           Guid.Parse("2e67cda9-3e84-433e-9324-d6a2f9d763c7"));

                       ShowViewModel<CreateEditAppuntamentoViewModel, CreateEditAppuntamentoViewModel.Params>(param);
                   });
               },
               () => {
               });
        }

        /// <summary>
        /// Returns an existing matching client when the repository finds one. Otherwise it
        /// validates the new candidate and inserts it, and only an insert count of exactly 1 counts
        /// as success. A failed validation or insert shows the same storing-problem alert and
        /// returns null.
        /// </summary>
        private Cliente SaveClienteFromIndi(Individuazioni obj)
        {
            var cliente = TrasformIndiToCliente(obj);
            var clienteInStore = DB.ClienteRepo.ClienteAlreadyExists(cliente);
            if(clienteInStore == null)
            {            
                var modelsUtil = new ModelsUtilities();
                if (modelsUtil.IsPossibleSave(cliente)) 
                {
                    if(DB.ClienteRepo.Insert(cliente) == 1)
                    {
                        return cliente;
                    }
                    else
                    {
                        OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info,
                              AppResources.IndiDetailViewModel_ProblemWithStoring,
                              MessageType.Error, null, null, null);
                        return null;
                    }             
                }
                else
                {
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info,
                             AppResources.IndiDetailViewModel_ProblemWithStoring,
                             MessageType.Error, null, null, null);
                    return null;
                }
            }
            else
            {
                // The stored client is returned instead of the candidate, so the Guid generated in
                // TrasformIndiToCliente is dropped and the appointment uses the stored client's
                // Id.
                return clienteInStore;
            }
        }
       
        /// <summary>
        /// Copies contact and location fields onto a new Cliente, with Citta taken from Country.
        /// TipoCliente is fixed to "P", and Sesso falls back to "F" when Sex is null.
        /// AnnoNascitaPresunto is the year of BirthDate, or 1900 when there is no birth date.
        /// </summary>
        private Cliente TrasformIndiToCliente(Individuazioni obj)
        {
            Cliente client = new Cliente();
            // The company code comes from the application-wide sync properties, so those must be
            // loaded before a client can be built.
            client.CodAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda;
            // A new Guid is generated on every call, so two conversions of the same record produce
            // different Ids.
            client.Id = Guid.NewGuid();
            client.Cellulare = obj.Cellular;
            client.Cognome = obj.LastName;
            client.Nome = obj.FirstName;
            client.Email = obj.Email;
            client.DataNascita = obj.BirthDate;
            client.Indirizzo = obj.Address;
            client.Lat = obj.Latitude;
            client.Lng = obj.Longitude;
            client.Provincia = obj.Province;
            client.Citta = obj.Country;
            client.Cap = obj.CAP;
            client.TipoCliente = "P";
            client.Sesso = obj.Sex ?? "F";
            if (client.DataNascita.HasValue) client.AnnoNascitaPresunto = client.DataNascita.Value.Year;
            else client.AnnoNascitaPresunto = 1900;

            return client;
        }

        /// <summary>
        /// Replaces the record's Notes with a fresh list of the stored notes for the reference ID.
        /// Exceptions are only sent to analytics, so on failure the previous list is kept.
        /// </summary>
        public async Task ExecuteLoadNotes(string referenceID)
        {
           
            try
            {
                var item = IndividuazioniItem;              

                var notes = await DataStoreNotes.GetItemsAsyncFromReferenceID(referenceID, false);
               
                item.Notes = new List<IndividuazioniNotes>(notes);
            }
            catch (Exception ex)
            {
                EldaTia.App.Core.Utilities.Analytics.Track(ex.Message, this.GetType().Name + " LoadNotes", ex.StackTrace, AnalyticsLevels.ERROR);
            }
        }
        /// <summary>
        /// Works like ExecuteLoadNotes for the assignment distances. It is called right after it in
        /// Refresh and tracks its own errors.
        /// </summary>
        public async Task ExeceuteLoadDistance(string referenceID)
        {

            try
            {
                var item = IndividuazioniItem;

                var distances = await DataStoreDistance.GetItemsAsyncFromReferenceID(referenceID, false);

                item.Distances = new List<IndividuazioniAssign>(distances);
            }
            catch (Exception ex)
            {
                EldaTia.App.Core.Utilities.Analytics.Track(ex.Message, this.GetType().Name + " LoadDistance", ex.StackTrace, AnalyticsLevels.ERROR);
            }
        }

        /// <summary>
        /// Deletes by ID and then calls Refresh, which reloads notes and distances in the
        /// background. The confirmation alert is shown for three seconds. Any exception is tracked
        /// and the alert is skipped.
        /// </summary>
        private async void ExecuteDeleteNota(IndividuazioniNotes item)
        {
            try
            {
                await DataStoreNotes.DeleteItemAsync(item.ID);
                Refresh();
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info,
                              AppResources.IndiDetailViewModel_NotaEliminata,
                              MessageType.Info, TimeSpan.FromSeconds(3), null, null);
            }
            catch (Exception ex)
            {
                EldaTia.App.Core.Utilities.Analytics.Track(ex.Message, this.GetType().Name + " DeleteNota", ex.StackTrace, AnalyticsLevels.ERROR);
            }
        }
        /// <summary>
        /// Stores the new note and appends it to the in-memory list without reloading. This assumes
        /// Notes has already been set, for example by ExecuteLoadNotes.
        /// </summary>
        private async void ExecuteSaveNota(string noteText)
        {
            var noteInd = new IndividuazioniNotes()
            {
                ID = Guid.NewGuid().ToString(),
                CreatedDate = DateTime.Now,
                IndividuazioneID = IndividuazioniItem.ID,
                Note = noteText
            };
            await DataStoreNotes.AddItemAsync(noteInd);
            IndividuazioniItem.Notes.Add(noteInd);
        }

        /// <summary>
        /// Opens the note editor for the current record, and the mode depends only on whether a
        /// note was passed.
        /// </summary>
        private void ExecuteShowNota(IndividuazioniNotes note)
        {
            var param = new CreateIndiNoteViewModel.Params(IndividuazioniItem, note,  note == null? EntityEditPageMode.NEW: EntityEditPageMode.EDIT);

            ShowViewModel<CreateIndiNoteViewModel, CreateIndiNoteViewModel.Params>(param);
        }
        #endregion

        #region OVERRIDES
        /// <summary>
        /// Loads notes and then distances one after the other on a background task, and raises
        /// OnUIUpdate after both. The task is discarded, so callers return before the data arrives.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
           _= Task.Run(async () =>
            {
                await ExecuteLoadNotes(IndividuazioniItem.ID);
                await ExeceuteLoadDistance(IndividuazioniItem.ID);
                OnUIUpdate?.Invoke();
            });
        }
        #endregion
        #region PARAMS and UTILITY CLASS

        /// <summary>
        /// Carries the record into this view model. isRefresh starts false and is set to true only
        /// by a successful save in ExecuteChangeIndiStatusAsync, just before the view closes.
        /// </summary>
        public class Params : VQMvxParams
        {
            public Individuazioni IndiItem { get; set; }
            public bool isRefresh { get; set; } = false;

            public Params(Individuazioni _indi)
            {
                this.IndiItem = _indi;
                this.isRefresh = false;
            }
        }
        public class IndividuazioniChangeStatusModel
        {
            public Individuazioni Individuazione { get; set; }
            public IndividuazioniStato Status { get; set; }
        }
        #endregion
    }
}
