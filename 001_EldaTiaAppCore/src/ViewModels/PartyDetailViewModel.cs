/*
 * Shows one party, chosen by the id in Param, with its participants and their order totals, read
 * from the local database held in db. Activate sets db and loads the party with its appointment
 * count. Refresh reloads the party, then the participant list, then totalOrder, since the total is
 * summed from that list. A participant is added through ChooseClienteViewModel and a one-shot
 * messenger subscription that ends in handleChooseCliente. Removing a participant, the party or an
 * order proposal writes to the database or the web API and then raises OnUIUpdate so the view
 * redraws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using MvvmCross.Plugin.Messenger;
using EldaTia.App.Core.Config;

namespace EldaTia.App.Core.ViewModels
{
    public class PartyDetailViewModel : JustViewModelBase<PartyDetailViewModel.Param>
    {
        /// <summary>
        /// Token of the pending cliente-selection subscription, kept so it can be dropped before a
        /// new one is made, after the first message arrives, or in Dispose.
        /// </summary>
        private MvxSubscriptionToken chooseClienteMessageToken;
        private IDB db;

        /// <summary>
        /// Sum of TotalOrder over PartecipantiList, set only by calculateTotalOrder; for example,
        /// participants at 30 and 20 give 50.
        /// </summary>
        public float totalOrder = 0;
        /// <summary>
        /// Number of appointments for the party, filled by getPartyItem from the appointment
        /// repository.
        /// </summary>
        public int AppuntamentiCount = 0;

        public IJustSyncProperties SyncPropertiesJust { get; private set; }

        public IModelsUtilities ModelsUtilities { get; set; }

        public Party PartyItem { get; set; } = new Party();

        /// <summary>
        /// Participants in display order: sorted by initials, with the padrona di casa moved to the
        /// top. The whole list is replaced on each refresh.
        /// </summary>
        public List<PartyPartecipanteItem> PartecipantiList = new List<PartyPartecipanteItem>();

        /// <summary>
        /// Put your construtor logic here
        /// </summary>
        /// <param name="iModelsUtilities">Instance of IModelsUtilities interface.</param>
        public PartyDetailViewModel(IModelsUtilities iModelsUtilities)
        {
            ModelsUtilities = iModelsUtilities;
        }

        /// <summary>
        /// Then you must override this method to initial the values
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;

            // db must be set before getPartyItem runs, since the party and appointment lookups go
            // through it.
            db = EldaTia.App.Core.DBEngine.ApplicationDataContext.CtxV2Extender;

            getPartyItem();
            
        }
        public override void Refresh()
        {
            base.Refresh();

            // The order matters: the participant query uses PartyItem.Id, and the total is summed
            // from the list just rebuilt.
            getPartyItem();
            refreshPatecipantsList();
            calculateTotalOrder();
            OnUIUpdate?.Invoke();
        }

        /// <summary>
        /// Then you must override this method to unloaded and release all views
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (chooseClienteMessageToken != null)
            {
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            }
        }

        // Confirm remove party participant
        public void ConfirmRemovePartecipante(Guid partecipanteId)
        {
            // The removal is passed as a callback to the message, so it runs only when the message
            // invokes it, not at once.
            OnDefaultMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.PartyDetailViewModel_DeletePartyPartecipanteConfirmation, AppResources.GenericMultiFile_Ok, TextSource.GetText("Annulla"),
                () =>
                {
                    HandleRemovePartecipante(partecipanteId);
                });
        }


        // Remove party participant
        private bool HandleRemovePartecipante(Guid partecipanteId)
        {
            bool ret = false;

            try
            {
                // Deletes the row, then rebuilds the list from the database so the view shows what
                // is stored. Any error is logged and the method returns false.
                db.PartyPartecipanteRepo.Delete(partecipanteId);
                refreshPatecipantsList();
                OnUIUpdate?.Invoke();
                ret = true;
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, GetType().Name + " Funzione HandleRemovePartecipante()", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.CRITICAL);
            }

            return ret;
        }

        // Add Party participant
        private void handleChooseCliente(ChooseClienteMessage clienteMessage)
        {
            try
            {
                // The new row links the selected cliente to this party and carries CodAzienda and
                // CodIncaricata from AppManager's sync properties.
                PartyPartecipante newPartecipant = new PartyPartecipante()
                {
                    ClienteId = clienteMessage.Cliente.Id,
                    PartyId = PartyItem.Id,
                    CodAzi = AppManager.Instance.SyncPropertiesJust.CodAzienda, 
                    CodInc = AppManager.Instance.SyncPropertiesJust.CodIncaricata
                };
                // A cliente already in the list is not added twice: an info alert shows for three
                // seconds and nothing is written.
                if (PartecipantiList.Where(t => t.ClienteId == clienteMessage.Cliente.Id).Any())
                {
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.PartyDetailViewModel_MsgPartecipantePartyPresente, LanguageKeys.MessageType.Info, TimeSpan.FromSeconds(3));
                }
                else
                {
                    db.PartyPartecipanteRepo.Insert(newPartecipant);
                    refreshPatecipantsList();
                    OnUIUpdate?.Invoke();
                }
                
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, GetType().Name + " Funzione handleChooseCliente()", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.CRITICAL);
            }
        }

        // refresh the participants list
        private void refreshPatecipantsList()
        {
            try
            {
                // Get list of party participants and users
                PartecipantiList = db.PartyRepo.GetPartyPartecipantiWithRawQuery(PartyItem.Id).OrderBy(t => t.ClienteInitials).ToList();
                // Moves the host, the participant whose ClienteId equals the party's ClienteId, to
                // index 0. For example, sorted [A, B, C] with host C becomes [C, A, B]. FindIndex
                // gives -1 when the host is not among the participants, and the sorted order is
                // then kept.
                int padronaIndex = PartecipantiList.FindIndex(obj => obj.ClienteId == PartyItem.ClienteId);
                if (padronaIndex != -1)
                {
                    var padrona = PartecipantiList[padronaIndex];
                    PartecipantiList.RemoveAt(padronaIndex);
                    PartecipantiList.Insert(0, padrona);
                }
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, GetType().Name + " Funzione refreshPatecipantsList()", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.CRITICAL);
            }
        }

        private void getPartyItem()
        {
            try
            {
                // If an exception is thrown, PartyItem keeps its earlier value (on the first load,
                // the empty Party set at construction) and the error is only logged.
                PartyItem = db.PartyRepo.Get(Parameters.CodParty);
                AppuntamentiCount = db.AppuntamentoRepo.GetPartyAppuntamentiCount(PartyItem);
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, GetType().Name + " Funzione GetPartyItem()", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.CRITICAL);
            }
        }
        private void calculateTotalOrder()
        {
            // Sums over the current list, so it must run after refreshPatecipantsList; an empty
            // list gives 0.
            totalOrder = PartecipantiList.Sum(arg => arg.TotalOrder);
        }

        public List<AppuntamentoItem> GetPartyAppuntamentiListFromCliente(Guid clienteId)
        {
            // Loads the cliente by id, then asks the repository for that cliente's appointments
            // tied to this party.
            Cliente cliente = db.ClienteRepo.Get(clienteId);
            return db.AppuntamentoRepo.GetClienteAppuntamentiItems(cliente, PartyItem);
        }

        /// <summary>
        /// Go to PartyEditViewModel
        /// </summary>
        public void GoToPartyEditPage()
        {
            //go to edit page
            var parameters = new CreateEditPartyViewModel.Params(null, PartyItem.Id, StaticConf.EntityEditPageMode.EDIT);

            // Opens the shared create/edit page in EDIT mode with this party's id and no padrona.
            // The new-party path in PartiesViewModel instead passes a cliente and Guid.Empty.
            ShowViewModel<CreateEditPartyViewModel, CreateEditPartyViewModel.Params>(parameters);
        }

        public void GoToChoosePartecipantPage(bool closeOnSelect = false)
        {
            // Listen for notification of cliente selection or change  
            if (chooseClienteMessageToken != null)
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            // Any earlier subscription is dropped first, so one selection adds one participant.
            // The handler then unsubscribes itself, so later ChooseClienteMessage sent elsewhere
            // do not reach this page.
            chooseClienteMessageToken = MessengerInstance.Subscribe<ChooseClienteMessage>((parameters) =>
            {
                handleChooseCliente(parameters);
                // Once we have the message, we will forget about the subscription
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            });

            // The same localized text fills the first two arguments of the chooser's Param.
            string title = TextSource.GetText("AddPartecipants");

            ShowViewModel<ChooseClienteViewModel, ChooseClienteViewModel.Param>(new ChooseClienteViewModel.Param(title,
                title, AppResources.PartyDetailViewModel_CercaTraClienti, "", closeOnSelect,false,null,false) { PreloadList = true });
        }

        public void GoToPartecipantDetailPage(PartyPartecipanteItem partecipante)
        {
            ShowViewModel<ClienteDetailViewModel, ClienteDetailViewModel.Param>(new ClienteDetailViewModel.Param(partecipante.ClienteId));
        }

        public void GoBack()
        {
            Close(this);
        }

        public void HandleAddRelation(PartyPartecipanteItem partecipanteItem)
        { 
            var myParams = new AddRelationsViewModel.Param(partecipanteItem.ClienteId, PartyItem);

            ShowViewModel<AddRelationsViewModel, AddRelationsViewModel.Param>(myParams);
        }

        public void HandleRemoveParty()
        {
            // Success means exactly one row reported deleted: a success alert shows and the page
            // closes. Otherwise an error alert shows and the page stays open.
            if (db.PartyRepo.Delete(PartyItem.Id) == 1)
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.PartyDetailViewModel_PartyDeleted, LanguageKeys.MessageType.Success);
                GoBack();
            }
            else
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, AppResources.PartyDetailViewModel_ErrorDeleteParty, LanguageKeys.MessageType.Error);
            }
        }

        public void HandleAddAppuntamento(Guid clienteId, Party party)
        {
            var myParams = new CreateEditAppuntamentoViewModel.Params(clienteId, party, Guid.Empty, StaticConf.EntityEditPageMode.NEW);
            ShowViewModel<CreateEditAppuntamentoViewModel, CreateEditAppuntamentoViewModel.Params>(myParams);
        }

        public void GoToNewPropostaOrdinePage(PartyPartecipanteItem partyPartecipante, string color)
        {
            var myParams = new PropostaOrdineViewModel.Param(partyPartecipante, color, PartyItem);

            ShowViewModel<PropostaOrdineViewModel, PropostaOrdineViewModel.Param>(myParams);
        }

        public async Task<bool> EliminaPropostaOrdine(PartyPartecipanteItem partecipante)
        {
            // The loading indicator wraps the web call, and OnLoadingEnd runs whether result is
            // true or false, after the alert.
            OnLoadingStart?.Invoke();
            var result = await AppManager.Instance.WebApiHelper.EliminaPropostaOrdine(partecipante.ClienteId, PartyItem.Id);
            OnAlertMessage?.Invoke(result ? AppResources.PartyDetailViewModel_Successo : AppResources.GenericMultiFile_Error,
                       result ? AppResources.PartyDetailViewModel_PropostaEliminataSuccess : AppResources.PartyDetailViewModel_PropostaEliminataErrore,
                       result ? LanguageKeys.MessageType.Success : LanguageKeys.MessageType.Error, TimeSpan.FromSeconds(3));

            if (result)
            {
                // On success the in-memory total is zeroed first, so calculateTotalOrder reflects
                // it at once; for example, totals 30 and 20 drop from 50 to 30. Then the stored
                // total is cleared and the view redraws.
                partecipante.TotalOrder = 0;
                calculateTotalOrder();

                db.PartyPartecipanteRepo.DeleteTotalOrder(partecipante.Id);
                OnUIUpdate?.Invoke();
            }

            OnLoadingEnd?.Invoke();

            return result;
        }
        

        public class Param : VQMvxParams
        {
            /// <summary>
            /// The constructor sets CodParty; Guid.Empty is only the field's initial value.
            /// </summary>
            public Guid CodParty = Guid.Empty;
            public Param(Guid codParty) : base()
            {
                CodParty = codParty;
            }
        }
    }
}
