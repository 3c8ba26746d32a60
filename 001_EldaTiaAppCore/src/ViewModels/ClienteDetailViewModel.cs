/*
 * Shows one client's detail page. Refresh loads the client by the id in Param, then a background
 * task fills the tag, note, relation, party and appointment lists that child components scroll
 * through. It raises OnUIUpdate once for the header and again for the lists. Activate must run
 * before Refresh because it sets the db context and gives every list an empty instance. The other
 * methods either open another view model with parameters built from ClienteItem, or change data
 * and then call Refresh again; a client that cannot be deleted can instead have its personal
 * fields blanked.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Il VM per vedere il dettaglio del cliente
    /// </summary>
    public class ClienteDetailViewModel : JustViewModelBase<ClienteDetailViewModel.Param>
    {
        // accesso al db
        private IDB db;

        // Liste che verranno riempite nel detail e passate alle componenti figlio per scorrimento verticale del dettaglio
        // sono le stesse di quelle che sono in sottoapp
        public List<ClienteTag> TagsList { get; set; }
        public List<ClienteNote> NotesList { get; set; }
        public List<ClienteRelazioneItem> RelazioniList { get; set; }
        public List<PartyItem> PartyPartecipatiList { get; set; }
        public List<AppuntamentoItem> AppuntamentiList { get; set; }

        // Parametri passati per costruire la vista ClienteDetail
        public class Param : VQMvxParams
        {
            public Guid ClienteId = Guid.Empty; // id di chi vuole vedere il dettaglio del cliente con quell'id

            public Param(Guid clienteId)
            {
                ClienteId = clienteId;
            }
        }

        // da qui viene presa la risorsa cliente 
        public Cliente ClienteItem { get; set; } = new Cliente();

        // la classe lista dei Party per pescare la lista dei Party con i clienti associati per ordine di data party di default
        public ClientiItemPartyFetchableList ClientProductsPartiesList { get; } = new ClientiItemPartyFetchableList();

        // costruttore non fa niente perchè ci sono i parametri che servono per il costruttore
        public ClienteDetailViewModel()
        {
        }

        // init senza parametri!!
        public override void Activate()
        {
            base.Activate();
            // init con parametri che abbiamo non troppo indietro, giusto per caricare quello che serve
            db = ApplicationDataContext.CtxV2Extender;

            // The lists start empty here and are replaced only by Refresh's background task, so
            // anything reading them between Activate and the end of that task sees zero items.
            NotesList = new List<ClienteNote>();
            TagsList = new List<ClienteTag>();
            RelazioniList = new List<ClienteRelazioneItem>();
            PartyPartecipatiList = new List<PartyItem>();
            AppuntamentiList = new List<AppuntamentoItem>();
        }

        // caricamento delle risorse
        public override void Refresh()
        {
            base.Refresh();

            // The client is loaded synchronously so the first OnUIUpdate can draw the header
            // before the list queries run.
            ClienteItem = db.ClienteRepo.Get(Parameters.ClienteId);

            OnUIUpdate();


            // The lists are queried on a separate task started here, so Refresh returns before
            // they are filled. Each list property is replaced by a new instance rather than
            // modified, and the second OnUIUpdate tells the view to read them again. The awaited
            // completed task only gives the async lambda an await and finishes immediately.
            new Task(async () =>
            {
                // Carica i dati nel dettaglio
                TagsList = db.ClienteTagRepo.GetClienteTags(ClienteItem);
                NotesList = db.ClienteNoteRepo.GetClienteNotes(ClienteItem);
                RelazioniList = db.ClienteRelazioneRepo.GetClienteRelations(ClienteItem).ToList();
                PartyPartecipatiList = db.PartyRepo.GetPartyPartecipati(ClienteItem).ToList();
                AppuntamentiList = db.AppuntamentoRepo.GetClienteAppuntamentiItems(ClienteItem);

                OnUIUpdate();

                await Task.FromResult(0);

            }).Start();// End task

        }

        #region Metodi

        public void goToClienteEditPage()
        {
            // Opens the client editor in EDIT mode on the same ClienteItem instance; the two false
            // flags are passed as they stand to CreateEditClienteViewModel.Params.
            CreateEditClienteViewModel.Params parameters = new CreateEditClienteViewModel.Params(ClienteItem, StaticConf.EntityEditPageMode.EDIT,false,false);
            ShowViewModel<CreateEditClienteViewModel, CreateEditClienteViewModel.Params>(parameters);
        }

        public void GoToCreateNewNotePage()
        {
            // A null note with NEW mode makes the note editor create a fresh ClienteNote whose
            // ClienteId is ClienteItem.Id.
            var parameters = new CreateEditClienteNoteViewModel.Params(ClienteItem, null, StaticConf.EntityEditPageMode.NEW);
            ShowViewModel<CreateEditClienteNoteViewModel, CreateEditClienteNoteViewModel.Params>(parameters);
        }

        public void GoToAppuntamentoDetail(AppuntamentoItem appuntamento)
        {
            var parameter = new AppuntamentoDetailViewModel.Param(appuntamento.Id);
            ShowViewModel<AppuntamentoDetailViewModel, AppuntamentoDetailViewModel.Param>(parameter);
        }

        public void GoToCreateNewAppointmentPage()
        {
            // Passes the client id with no party, an empty appointment id and NEW mode, so the
            // appointment editor loads this client and starts a new Appuntamento linked to it.
            var parameter = new CreateEditAppuntamentoViewModel.Params(ClienteItem.Id, null, Guid.Empty, StaticConf.EntityEditPageMode.NEW);
            ShowViewModel<CreateEditAppuntamentoViewModel, CreateEditAppuntamentoViewModel.Params>(parameter);
        }

        /// <summary>
        /// Asks the repository whether the client can be removed and shows a two-button
        /// confirmation either way; only the confirm callback changes data, and the null cancel
        /// callback does nothing. If deletion is allowed the client is deleted and an info alert
        /// shown; otherwise AnonymizeClient blanks ClienteItem and Update writes it back. Both
        /// confirmed paths close this view model.
        /// </summary>
        public void CheckCanDelete()
        {
            //Se posso elimino
            if (db.ClienteRepo.CanDeleteCliente(ClienteItem))
            {
                OnDefaultMessage(TextSource.GetText("AlertAttenzione"), TextSource.GetText("AlertMessageConfermaEliminazione"), TextSource.GetText("AlertButtonProcedi"), TextSource.GetText("AlertButtonAnnulla"), () =>
               {
                   db.ClienteRepo.Delete(ClienteItem, false);
                   OnAlertMessage?.Invoke(TextSource.GetText("AlertInfo"), TextSource.GetText("AlertMessageClienteEliminato"), LanguageKeys.MessageType.Info);
                   CloseViewModel();
               }, null);
            }
            else
            {
                //Se non posso eliminare, tolgo i dati
                OnDefaultMessage(TextSource.GetText("AlertAttenzione"), TextSource.GetText("AlertMessageConfermaSbiancaCliente"), TextSource.GetText("AlertButtonRendiAnonimo"), TextSource.GetText("AlertButtonAnnulla"), () =>
                {
                    AnonymizeClient();
                    // AnonymizeClient only edits the in-memory ClienteItem, so this Update is what
                    // persists the blanked fields.
                    db.ClienteRepo.Update(ClienteItem, false);
                    CloseViewModel();
                }, null);
            }
        }

        public void GoToPartyDetail(Party party)
        {
            PartyDetailViewModel.Param param = new PartyDetailViewModel.Param(party.Id);
            ShowViewModel<PartyDetailViewModel, PartyDetailViewModel.Param>(param);
        }

        /// <summary>
        /// Deletes the relation identified by id for this client, reloads the page through Refresh
        /// and shows a three-second info alert. An exception is passed to analytics with the method
        /// name and stack trace and is not rethrown, so the user gets no alert in that case.
        /// </summary>
        public void HandleRemoveRelazione(Guid id)
        {
            try
            {
                db.ClienteRelazioneRepo.DeleteRelation(
                    id,
                    ClienteItem.Id);
                Refresh();
                OnUIUpdate?.Invoke();
                OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.ClienteDetailViewModel_RelazioneEliminata, LanguageKeys.MessageType.Info, TimeSpan.FromSeconds(3));
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, this.GetType().Name + " Funzione HandleRemoveRelazione()", ex.StackTrace);
            }
        }

        /// <summary>
        /// Same pattern as HandleRemoveRelazione for a note: delete by id, Refresh, alert, and on
        /// exception only analytics tracking.
        /// </summary>
        public void HandleRemoveNota(Guid id)
        {
            try
            {
                db.ClienteNoteRepo.Delete(id, false);
                Refresh();
                OnUIUpdate?.Invoke();
                OnAlertMessage?.Invoke(Localization.AppResources.GenericMultiFile_Info, Localization.AppResources.ClienteDetailViewModel_NotaEliminata, LanguageKeys.MessageType.Info, TimeSpan.FromSeconds(3));
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, this.GetType().Name + " Funzione HandleRemoveNota()", ex.StackTrace);
            }
        }

        public void goToEditClienteNote(ClienteNote clienteNote)
        {
            var param = new CreateEditClienteNoteViewModel.Params(ClienteItem, clienteNote, StaticConf.EntityEditPageMode.EDIT);
            ShowViewModel<CreateEditClienteNoteViewModel, CreateEditClienteNoteViewModel.Params>(param);
        }

        public void HandleAddRelation()
        {
            AddRelationsViewModel.Param param = new AddRelationsViewModel.Param(ClienteItem.Id, null);
            ShowViewModel<AddRelationsViewModel, AddRelationsViewModel.Param>(param);
        }

        /// <summary>
        /// Inserts a note for Parameters.ClienteId, reloads the page, and returns the repository's
        /// Insert result unchanged.
        /// </summary>
        public int AddNote(string note, bool withPrefixTime = true)
        {
            ClienteNote newItem = new ClienteNote();
            newItem.ClienteId = Parameters.ClienteId;
            // Hour and minute are not zero-padded, so at 9:05 the text "call back" is saved as
            // "9:5 - call back".
            if (withPrefixTime)
                note = $"{DateTime.Now.Hour}:{DateTime.Now.Minute} - {note}";

            newItem.Note = note;
            int res = db.ClienteNoteRepo.Insert(newItem);

            Refresh();
            OnUIUpdate?.Invoke();

            return res;
        }

        /// <summary>
        /// L'utente non può cancellare il cliente perchè ci sono delle cose che non permettono l'eliminazione, allora anonimizziamo il cliente
        /// </summary>
        private void AnonymizeClient()
        {
            // Name and surname become localized placeholder texts, contact and address fields
            // become null, and the birth date becomes SqlDateTime.MinValue, the earliest value a
            // SQL Server datetime accepts.
            ClienteItem.Nome = TextSource.GetText("AnonymousNome");
            ClienteItem.Cognome = TextSource.GetText("AnonymousCognome");
            ClienteItem.Cap = null;
            ClienteItem.Cellulare = null;
            ClienteItem.Citta = null;
            ClienteItem.DataNascita = SqlDateTime.MinValue.Value;
            ClienteItem.Email = null;
            ClienteItem.Indirizzo = null;
            ClienteItem.Lat = null;
            ClienteItem.Lng = null;
            ClienteItem.Provincia = null;
            ClienteItem.SportPraticati = null;
            ClienteItem.Telefono = null;
        }
        #endregion
    }
}
