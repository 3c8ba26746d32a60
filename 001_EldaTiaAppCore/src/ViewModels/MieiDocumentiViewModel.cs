/*
 * Shows the top-level list of personal documents and opens a chosen folder in
 * MieiDocumentiDetailViewModel. LoadDocumenti fills Documenti from the data store, and GoToFolder
 * passes the chosen item as the detail screen's parent. Cleanup empties the file API store when
 * this screen is torn down.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class MieiDocumentiViewModel : JustViewModelBase
    {
        public MvxCommand LoadDocumenti;

        public IDataStore<MieiDocumenti> DataStore => MvvmCross.Mvx.IoCProvider.Resolve<IDataStore<MieiDocumenti>>();
        public IMvxNavigationService NavigationService { get; }
        public List<MieiDocumenti> Documenti { get; set; }
        public MieiDocumenti CurrentFolder { get; set; }

        public MieiDocumentiViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;            
            Documenti = new List<MieiDocumenti>();
            LoadDocumenti = new MvxCommand(async () => await ExecuteLoadDocumenti());
        }

        async Task ExecuteLoadDocumenti()
        {
            // Appends without clearing. The command runs this asynchronously inside a synchronous
            // MvxCommand, so Execute returns before the items arrive.
            Documenti.AddRange(await DataStore.GetItemsAsync());
        }

        public void GoBack()
        {
            CloseCommand.Execute(this);
        }

        protected override void Cleanup()
        {
            base.Cleanup();

            // If either the IoC provider or the resolved service is null, the clear is skipped and
            // cleanup still finishes.
            var fileApiStorage = MvvmCross.Mvx.IoCProvider?.Resolve<IFileApiStoreService>();
            fileApiStorage?.Clear();
        }


        public void GoToFolder(MieiDocumenti item)
        {
            this.ShowViewModel<MieiDocumentiDetailViewModel, MieiDocumentiDetailViewModel.Param>(new MieiDocumentiDetailViewModel.Param(item));
        }
    }
}
