using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using AnalyticsTrack.SDK.Enums;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Screen that links a customer (the "padre") to other customers. It lists the customers that
    /// can be linked, all of them or, when opened from a party, also the party's participants, and
    /// RelazioniList says which of them are already related. Ticking a customer creates the
    /// relation, unticking removes it.
    /// </summary>
    public class AddRelationsViewModel : JustViewModelBase<AddRelationsViewModel.Param>
    {
        private IDB db;

        string textSearch = "";

        /// <summary>
        /// Raised when a contact search has finished and ContattiList holds the new results. It is
        /// raised off the calling thread.
        /// </summary>
        public Action OnSearchContactsEnded;

        public Cliente ClientePadreItem { get; private set; } = new Cliente();

        /// <summary>
        /// Customers matching the current search, without the padre.
        /// </summary>
        public List<Cliente> ContattiList { get; private set; } = new List<Cliente>();

        /// <summary>
        /// Participants of the party in Parameters, without the padre; empty without a party.
        /// </summary>
        public List<Cliente> PartecipantiList { get; private set; } = new List<Cliente>();

        /// <summary>
        /// Ids of the customers already related to the padre, in either direction.
        /// </summary>
        public List<Guid> RelazioniList { get; private set; } = new List<Guid>();

        public AddRelationsViewModel()
        {
        }

        /// <summary>
        /// Everything is loaded synchronously here, so the view finds the padre and the lists as
        /// soon as the view model is activated.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            db = ApplicationDataContext.CtxV2Extender;

            ClientePadreItem = db.ClienteRepo.Get(Parameters.ClienteId);
            loadRelazioni();
            loadPartecipanti();
            ContattiList = searchContatti(textSearch);
        }

        public override void Refresh()
        {
            base.Refresh();

            loadRelazioni();
            loadPartecipanti();
            ContattiList = searchContatti(textSearch);
            OnUIUpdate?.Invoke();
        }

        public void SearchContacts(string newSearchText = "")
        {
            textSearch = newSearchText;
            // As in ChooseClienteViewModel, the search runs on a started Task, so receivers of
            // OnSearchContactsEnded must marshal to the UI themselves.
            Task t = new Task(() =>
            {
                ContattiList = searchContatti(newSearchText);
                OnSearchContactsEnded?.Invoke();
            });
            t.Start();
        }

        /// <summary>
        /// Creates the relation when the customer is not related yet, removes it otherwise. Either
        /// way the relations are read again and the view is updated, and an alert tells the
        /// outcome.
        /// </summary>
        public void HandleRelazione(Cliente cliente)
        {
            if (RelazioniList.Contains(cliente.Id))
            {
                removeRelazione(cliente);
            }
            else
            {
                addRelazione(cliente);
            }
            loadRelazioni();
            OnUIUpdate?.Invoke();
        }

        private void addRelazione(Cliente cliente)
        {
            try
            {
                // The screen offers no choice of relation kind, so the first kind of the lookup
                // table is used.
                var tipoRelazione = db.TipoRelazioneClienteRepo.GetValidItems().FirstOrDefault();
                ClienteRelazione relazione = new ClienteRelazione()
                {
                    ClienteId = cliente.Id,
                    ClientePadreId = ClientePadreItem.Id,
                    TipoRelazioneId = tipoRelazione != null ? tipoRelazione.Id : Guid.Empty,
                    CodAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda,
                    CodInc = AppManager.Instance.SyncPropertiesJust.CodIncaricata
                };
                if (db.ClienteRelazioneRepo.Insert(relazione) == 1)
                {
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, TextSource.GetText("RelazioneCreata"), LanguageKeys.MessageType.Success, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione addRelazione()", ex.StackTrace, AnalyticsLevels.ERROR);
            }
            OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, TextSource.GetText("RelazioneInserimentoErrore"), LanguageKeys.MessageType.Error);
        }

        private void removeRelazione(Cliente cliente)
        {
            try
            {
                // DeleteRelation removes the pair whichever way round it was stored, and returns 1
                // only when every matching row was deleted.
                if (db.ClienteRelazioneRepo.DeleteRelation(cliente.Id, ClientePadreItem.Id) == 1)
                {
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, TextSource.GetText("RelazioneEliminata"), LanguageKeys.MessageType.Info, TimeSpan.FromSeconds(3));
                    return;
                }
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione removeRelazione()", ex.StackTrace, AnalyticsLevels.ERROR);
            }
            OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, TextSource.GetText("RelazioneCancellazioneErrore"), LanguageKeys.MessageType.Error);
        }

        private List<Cliente> searchContatti(string searchText)
        {
            return db.ClienteRepo.Search(searchText).Where(c => c.Id != ClientePadreItem.Id).OrderBy(c => (c.Nome, c.Cognome)).ToList();
        }

        private void loadRelazioni()
        {
            RelazioniList = db.ClienteRelazioneRepo.GetClienteRelations(ClientePadreItem).Select(r => r.ClienteRelazioneId).ToList();
        }

        private void loadPartecipanti()
        {
            if (Parameters.PartyItem == null)
            {
                return;
            }
            PartecipantiList = db.PartyRepo.GetPartyPartecipantiWithRawQuery(Parameters.PartyItem.Id)
                .Where(p => p.ClienteId != ClientePadreItem.Id)
                .Select(p => db.ClienteRepo.Get(p.ClienteId))
                .OrderBy(c => (c.Nome, c.Cognome))
                .ToList();
        }

        /// <summary>
        /// PartyItem is null when the screen is opened from a customer rather than from a party.
        /// </summary>
        public class Param : VQMvxParams
        {
            public Guid ClienteId { get; set; }
            public Party PartyItem { get; set; }

            public Param(Guid clienteId, Party party)
            {
                ClienteId = clienteId;
                PartyItem = party;
            }
        }
    }
}
