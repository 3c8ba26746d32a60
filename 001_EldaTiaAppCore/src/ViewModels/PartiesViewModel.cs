using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using MvvmCross.Plugin.Messenger;
using EldaTia.App.Core.Config;
using static EldaTia.App.Core.ViewModels.ChiusuraSettimanaViewModel;
using Microsoft.AspNetCore.SignalR.Client;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Lists parties one week at a time. Index 0 is the newest week, and higher indexes go back in
    /// time.
    /// </summary>
    public class PartiesViewModel : JustViewModelBase<PartiesViewModel.Param>
    {
        /// <summary>
        /// Only declared here. The number of weeks actually comes from GetLastSettimane.
        /// </summary>
        public const int MaxSettimaneToShow = 5;
        private MvxSubscriptionToken chooseClienteMessageToken;
        /// <summary>
        /// Index into SettimaneAttive. It must stay between 0 and Count - 1 before it is used to
        /// index the list.
        /// </summary>
        private int currentSettimanaIndex = 0;
        private IDB db;
        public string CurrentSettimana { get; private set; } = "";

        public List<string> SettimaneAttive { get; private set; } = new List<string>();

        public List<PartyItem> PartiesList { get; private set; }
        public IWebApiConfigurations WebApiConfigurations { get; }

        // Delegates
        public Action<string> OnWeekChanged;
        /// <summary>
        /// Raised when no older week remains, so the view can disable its Prev control.
        /// </summary>
        public Action OnPreviousWeekFinished;
        /// <summary>
        /// Raised when the newest week is shown, so the view can disable its Next control.
        /// </summary>
        public Action OnNextWeekFinished;

        public PartySummary Summary = new PartySummary();

        /// <summary>
        /// Put your construtor logic here
        /// </summary>
        /// <param name="webApiConfigurations">Instance of IWebApiConfigurations interface.</param>
        public PartiesViewModel(IWebApiConfigurations webApiConfigurations)
        {
            this.WebApiConfigurations = webApiConfigurations;
        }

        /// <summary>
        /// Then you must override this method to initial the values
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            // Detached in Dispose. Each Activate without a matching Dispose adds another handler.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;

            db = EldaTia.App.Core.DBEngine.ApplicationDataContext.CtxV2Extender;

            // Starts empty so that anything read before the background load finishes sees zero
            // parties instead of null.
            PartiesList = new List<PartyItem>();
        }

        public override void Refresh()
        {
            // Drops any pending client-choice subscription left over from an earlier
            // GoToChoosePadronaPage before the page reloads.
            if (chooseClienteMessageToken != null)
            {
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            }

            base.Refresh();


            // Eseguo in un thread separato per non bloccare l'apertura della pagina
            new Task(async () =>
            {
                 await loadSettimaneAttive();

                 // If the week list is empty, CurrentSettimana keeps its previous value, which
                 // starts as the empty string.
                 if (SettimaneAttive.Count() > currentSettimanaIndex)
                 {
                     CurrentSettimana = SettimaneAttive[currentSettimanaIndex];

                     // The "CURRENT" week has no newer week, so the Next control ends here.
                     if(CurrentSettimana=="CURRENT")
                     { 
                         OnNextWeekFinished?.Invoke();
                     }
                 }

                 OnWeekChanged?.Invoke(CurrentSettimana);

                 await loadParties();
                 
              }).Start();
            

          // Not awaited: the sync check runs while the weeks are still loading.
          IsThereSomeToSync(false, true);
        }

        /// <summary>
        /// Then you must override this method to unloaded and release all views
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // here you must free all resources that have been allocated in Activate function. For example:
            if (chooseClienteMessageToken != null)
            {
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            }

            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
        }

        // Executed when user clicks on Next Settimana button
        public async Task HandleNextSettimanaClicked()
        {
            // Next moves toward index 0. For example, going from index 2 to index 1 reloads the
            // parties of the newer week.
            if (currentSettimanaIndex > 0)
            {
                currentSettimanaIndex--;
                CurrentSettimana = SettimaneAttive[currentSettimanaIndex];
                // Raised once the index has changed: the screen's label reads CurrentSettimana.
                OnWeekChanged?.Invoke(CurrentSettimana);

                await loadParties();
            }

            // This is checked even when no move happened, so the view is told at 0 on every click.
            if (currentSettimanaIndex == 0)
            {
                OnNextWeekFinished?.Invoke();
            }
        }

        // Executed when user clicks on Prev Settimana button
        public async Task HandlePrevSettimanaClicked()
        {
            // Prev moves toward the end of the list. With 5 weeks, index 4 is the last one
            // reachable.
            if (currentSettimanaIndex < SettimaneAttive.Count - 1)
            {
                currentSettimanaIndex++;
                CurrentSettimana = SettimaneAttive[currentSettimanaIndex];
                // Raised once the index has changed: the screen's label reads CurrentSettimana.
                OnWeekChanged?.Invoke(CurrentSettimana);

                await loadParties();
            }

            // When the list is empty, Count - 1 is -1. Index 0 passes this test, so
            // OnPreviousWeekFinished fires.
            if (currentSettimanaIndex >= SettimaneAttive.Count - 1)
            {
                OnPreviousWeekFinished?.Invoke();
            }
        }

        // Get the padrona di casa
        public Cliente GetPadronaDiCasa(Party party)
        {
            // A party without ClienteId returns a blank Cliente instead of null.
            Cliente ret = new Cliente();

            if (party.ClienteId.HasValue)
            {
                ret = db.ClienteRepo.Get(party.ClienteId.Value);
            }

            return ret;
        }

        //Recupera la lista delle settimane attive
        private async Task loadSettimaneAttive()
        {
            try
            {
                // The argument 0 is passed as it stands.
                SettimaneAttive = db.PartyRepo.GetLastSettimane(0);
                // When the list is shorter than before (a week has no party left, e.g. its only
                // party was moved to another week), the oldest week left is shown.
                if (currentSettimanaIndex >= SettimaneAttive.Count)
                {
                    currentSettimanaIndex = SettimaneAttive.Count - 1;
                }
                OnWeekChanged?.Invoke(SettimaneAttive[currentSettimanaIndex]);
                await Task.FromResult(0);
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, GetType().Name + " Funzione loadSettimaneAttive() ", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.CRITICAL);
            }
        }

        /// <summary>
        /// Function that load parties from the parameters or from DB
        /// </summary>
        private async Task loadParties()
        {
            try
            {
                // When parties are supplied for a new order, they replace the database query for
                // every week. Next and Prev keep showing the same list.
                if(Parameters.IsNewOrder && Parameters.Parties?.Count()>0)
                {
                    PartiesList = Parameters.Parties;
                }
                else
                {
                    PartiesList = db.PartyRepo.GetItemsBySettimana(CurrentSettimana).ToList();
                }

                recalcSummary();

                // OnUIUpdate runs only if loading succeeded. After an exception the previous list
                // stays on screen.
                OnUIUpdate?.Invoke();
                await Task.FromResult(0);
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, GetType().Name + " Funzione loadParties() ", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.CRITICAL);
            }
        }

        private void handleChooseCliente(ChooseClienteMessage clienteMessage)
        {
            GoToNewPartyPage(clienteMessage.Cliente);
        }

        /// <summary>
        /// Builds a new PartySummary each time instead of adding to the old one. For example,
        /// parties with 3 and 4 guests give Presenze 7.
        /// </summary>
        private void recalcSummary()
        {
            Summary = new PartySummary();
            Summary.NumeroParty = PartiesList.Count;
            Summary.TotaleOrdine = PartiesList.Sum(arg => arg.TotaleOrdine);
            // Appointments come from the repository for the whole week, not from the listed items.
            Summary.AppuntamentiPresi = db.PartyRepo.GetAppuntamentiCount(CurrentSettimana);

            foreach (PartyItem item in PartiesList)
            {
                Summary.Presenze += item.Partecipanti;
            }
        }

        public bool CheckOrderExist()
        {
            // The result is true when a new order must be blocked. Offline, it is always true.
            bool result = true;
            if (StaticConf.isLogged)
            {
                var homeDataModel = WebApiConfigurations.GetValue<HomeDataModel>("Home");
                // If Home data or Orders is missing, the lifted ! gives null and the result
                // becomes false, so the order is allowed.
                result = (!homeDataModel?.Orders?.IsShowNewOrder) ?? false;
                if (result)
                {
                    OnDefaultMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, homeDataModel?.IsOpenedWeek == true ?
                        AppResources.PartiesViewModel_CloseWeekOrderExist : AppResources.PartiesViewModel_CurrentWeekClosed, AppResources.GenericMultiFile_Ok);
                }
                // This runs whether or not the order is blocked.
                SetOrderSaved(false);
            }
            else
            {
                OnDefaultMessage?.Invoke(AppResources.JustViewModelBase_Attenzione, AppResources.PartiesViewModel_CheckInternetConnection, AppResources.GenericMultiFile_Ok);
            }

            return result;
        }

        /// <summary>
        /// Go to PartyDetailViewModel
        /// </summary>
        /// <param name="item">The party to display on the next page</param>
        public void GoToDetailPartyPage(Party item)
        {
            var myParams = new PartyDetailViewModel.Param(item.Id);

            ShowViewModel<PartyDetailViewModel, PartyDetailViewModel.Param>(myParams);
        }

        /// <summary>
        /// Go to ChooseClienteViewModel
        /// </summary>
        /// <param name="closeOnSelect">Close the page once the padrona di casa is selected</param>
        public void GoToChoosePadronaPage(bool closeOnSelect = false)
        {
            // Listen for notification of cliente selection or change  
            if (chooseClienteMessageToken != null)
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            chooseClienteMessageToken = MessengerInstance.Subscribe<ChooseClienteMessage>((p) =>
            {
                handleChooseCliente(p);
                // Once we have the message, we will forget about the subscription
                MessengerInstance.Unsubscribe<ChooseClienteMessage>(chooseClienteMessageToken);
            });

            ShowViewModel<ChooseClienteViewModel, ChooseClienteViewModel.Param>(new ChooseClienteViewModel.Param(AppResources.PartiesViewModel_NewParty,
                AppResources.ChooseCliente_PadronaDiCasa, AppResources.PartiesViewModel_PadronaHint, "", closeOnSelect, false, null, false) { PreloadList = true });

        }

        /// <summary>
        /// Go to ChiusuraSettimanaViewModel
        /// </summary>
        public void GoToChiudiSettimanaPage(List<Guid> partiesToClose)
        {
            // Must run before navigation, so that closing the week returns to the home page.
            AttachCloseWeekBackHome();

             // Passes the summary of the week currently shown. The caller must have loaded it
             // first.
             var myParams = new ChiusuraSettimanaViewModel.Param(Summary.NumeroParty, Summary.Presenze, Summary.AppuntamentiPresi, partiesToClose);

            ShowViewModel<ChiusuraSettimanaViewModel, ChiusuraSettimanaViewModel.Param>(myParams);
        }
        /// <summary>
        /// Go to CreateEditPartyViewModel
        /// </summary>
        /// <param name="padronaDiCasa">The owner (padrona di casa)</param>
        public void GoToNewPartyPage(Cliente padronaDiCasa)
        {
            // Guid.Empty together with NEW means no existing party is being edited.
            var parameters = new CreateEditPartyViewModel.Params(padronaDiCasa, System.Guid.Empty, StaticConf.EntityEditPageMode.NEW);

            ShowViewModel<CreateEditPartyViewModel, CreateEditPartyViewModel.Params>(parameters);
        }

        public class Param : VQMvxParams
        {
            public bool IsNewOrder { set; get; }
            /// <summary>
            /// Defaults to an empty list so the count check in loadParties is false unless parties
            /// were passed in.
            /// </summary>
            public List<PartyItem> Parties { get; set; } = new List<PartyItem>();

            public Param(bool isNewOrder) : base()
            {
                IsNewOrder = isNewOrder;
            }

            public Param(bool isNewOrder, List<PartyItem> parties) : base()
            {
                IsNewOrder = isNewOrder;
                Parties = parties;
            }
        }
        public class PartySummary
        {
            public int NumeroParty { get; set; }
            public int AppuntamentiPresi { get; set; }
            public int Presenze { get; set; }
            /// <summary>
            /// The total is a float, so sums of decimal prices may show rounding errors.
            /// </summary>
            public float TotaleOrdine { get; set; }
        }
    }
}
