using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using AnalyticsTrack.SDK.Enums;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Navigation.EventArguments;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Paged list of the user's leads. Pages are appended to the same list instance, so a view
    /// holding the list sees new pages after OnUIUpdate.
    /// </summary>
    public class IndividuazioniViewModel : JustViewModelBase
    {
        /// <summary>
        /// Number of leads asked for on each fetch.
        /// </summary>
        public const int PAGE_SIZE = 20;

        private MvxCommand _commandFetchIndividuazioni;
        private MvxCommand _commandCountMaxIndividuazioniToLoad;
        private MvxCommand<Individuazioni> _commandShowDettaglioIndividuazione;

        public IMvxNavigationService NavigationService { get; }

        public IDataStore<Individuazioni> DataStoreIndi { get; }

        public List<Individuazioni> Individuazioni { get; } = new List<Individuazioni>();

        /// <summary>
        /// How many leads the server can hand out in total; 0 until CountMaxIndividuazioniToLoad
        /// has run. The list can offer to load more while it holds fewer than this.
        /// </summary>
        public int CountMaxIndividuazioni { get; private set; } = 0;

        public IndividuazioniViewModel(IMvxNavigationService navigationService, IDataStore<Individuazioni> dataStoreIndi)
        {
            NavigationService = navigationService;
            DataStoreIndi = dataStoreIndi;
        }

        #region COMMANDS
        public MvxCommand FetchIndividuazioni
        {
            get
            {
                _commandFetchIndividuazioni = _commandFetchIndividuazioni ??
                         new MvxCommand(async () => await ExecuteFetchIndividuazioni());
                return _commandFetchIndividuazioni;
            }
        }

        public MvxCommand CountMaxIndividuazioniToLoad
        {
            get
            {
                _commandCountMaxIndividuazioniToLoad = _commandCountMaxIndividuazioniToLoad ??
                         new MvxCommand(async () => await ExecuteCountMaxIndividuazioniToLoad());
                return _commandCountMaxIndividuazioniToLoad;
            }
        }

        public MvxCommand<Individuazioni> ShowDettaglioIndividuazione
        {
            get
            {
                _commandShowDettaglioIndividuazione = _commandShowDettaglioIndividuazione ??
                         new MvxCommand<Individuazioni>(async (Individuazioni obj) => await ExecuteShowDettaglioIndividuazione(obj));
                return _commandShowDettaglioIndividuazione;
            }
        }
        #endregion

        #region EXECUTES

        /// <summary>
        /// Asks for the next page, skipping the leads already in the list, and appends it. An
        /// empty page leaves the list as it is. On failure the error is tracked and the list is
        /// kept; the view is notified in both cases.
        /// </summary>
        private async Task ExecuteFetchIndividuazioni()
        {
            try
            {
                var page = await AttachLoading(() => DataStoreIndi.GetItemsAsync(PAGE_SIZE, Individuazioni.Count));
                if (page != null)
                {
                    Individuazioni.AddRange(page);
                }
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " FetchIndividuazioni", ex.StackTrace, AnalyticsLevels.ERROR);
            }
            OnUIUpdate?.Invoke();
        }

        private async Task ExecuteCountMaxIndividuazioniToLoad()
        {
            try
            {
                CountMaxIndividuazioni = await AppManager.Instance.WebApiHelper.GetCountMaxLoad();
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " CountMaxIndividuazioniToLoad", ex.StackTrace, AnalyticsLevels.ERROR);
            }
            OnUIUpdate?.Invoke();
        }

        /// <summary>
        /// Subscribes before navigating so the close event of the detail screen is not missed.
        /// </summary>
        private async Task ExecuteShowDettaglioIndividuazione(Individuazioni obj)
        {
            NavigationService.DidClose += OnCloseDettaglio;
            await NavigationService.Navigate<IndiDetailViewModel, IndiDetailViewModel.Params>(new IndiDetailViewModel.Params(obj));
        }

        /// <summary>
        /// One-shot handler: it unsubscribes when the detail screen itself closes (screens the
        /// detail opens close first). When the detail screen reports a changed lead (isRefresh), the list
        /// is loaded again from the first page, and its total counted again, since the lead's state and place may have changed.
        /// </summary>
        private void OnCloseDettaglio(object sender, IMvxNavigateEventArgs e)
        {
            if (e.Mode == NavigationMode.Close && !e.Cancel)
            {
                var viewmodel = e.ViewModel as IndiDetailViewModel;
                if (viewmodel != null && viewmodel.Parameters.isRefresh)
                {
                    Individuazioni.Clear();
                    FetchIndividuazioni.Execute();
                    CountMaxIndividuazioniToLoad.Execute();
                }
            }
            if (e.ViewModel is IndiDetailViewModel)
                NavigationService.DidClose -= OnCloseDettaglio;
        }
        #endregion
    }
}
