/*
 * Lists the surveys available to an administrator and opens the detail screen for the one chosen.
 * The LoadSurvey command fetches admin surveys from the survey data store, and Cleanup clears the
 * file store when the view model is torn down.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Services;
using MvvmCross;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// ViewModels class for Survey Admin Page
    /// </summary>
    public class SurveyAdminViewModel : JustViewModelBase
    {
        public IDataStore<Survey> DataStore => Mvx.IoCProvider.Resolve<IDataStore<Survey>>();
        public IMvxNavigationService NavigationService { get; }
        public List<Survey> Survey { get; set; }
        public SurveyAdminViewModel(IMvxNavigationService navigationService)
        {
            this.NavigationService = navigationService;
            Survey = new List<Models.Survey>();
            // The command wraps an async lambda, so Execute returns before the load finishes.
            LoadSurvey = new MvxCommand(async () => await ExecuteLoadSurvey());
        }

        public MvxCommand LoadSurvey;
        private async Task ExecuteLoadSurvey()
        {
            var ds = DataStore as DataStoreSurvey;
            // AddRange appends the fetched surveys after any items already in the list.
            Survey.AddRange(await ds.GetAdminItemsAsync());
        }

        public void GoBack()
        {
            CloseCommand.Execute(this);
        }

        protected override void Cleanup()
        {
            base.Cleanup();
            // The null-conditional calls skip the clear when no provider or service is available.
            Mvx.IoCProvider?.Resolve<IFileApiStoreService>()?.Clear();
        }

        private MvxAsyncCommand<Survey> _showDettaglioSurvey;
        public MvxAsyncCommand<Survey> ShowDettaglioSurvey
        {
            get { return _showDettaglioSurvey = _showDettaglioSurvey ?? new MvxAsyncCommand<Survey>(ExecuteShowDettaglioSurvey); }
        }

        private async Task ExecuteShowDettaglioSurvey(Survey obj)
        {
            await this.ShowViewModelAsync<SurveyAdminDetailViewModel, SurveyAdminDetailViewModel.Params>(new SurveyAdminDetailViewModel.Params(obj));
        }

    }
}
