/*
 * Browses one folder of personal documents and its subfolders, and opens files in a web view. The
 * starting folder arrives through Param.Parent. LoadDocumenti loads that folder's children, while
 * NavigateToDirectory loads another folder's contents on a background task and applies them on the
 * main thread. Each visited folder enters History once by ID, and CurrentFolder tracks the folder
 * whose contents Documenti shows. Opening a file through DowloadFileFS also writes a log entry
 * through the data store.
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
using System.Linq;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class MieiDocumentiDetailViewModel : JustViewModelBase<MieiDocumentiDetailViewModel.Param>
    {

        public MvxCommand LoadDocumenti;

        public IDataStore<MieiDocumenti> DataStore => MvvmCross.Mvx.IoCProvider.Resolve<IDataStore<MieiDocumenti>>();

        public MieiDocumenti CurrentFolder { get; set; }
        public List<MieiDocumenti> History { get; }

        public MieiDocumentiDetailViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
            Documenti = new List<MieiDocumenti>();
            LoadDocumenti = new MvxCommand(async () => await ExecuteLoadDocumenti());
            History = new List<MieiDocumenti>();
        }

        public IMvxNavigationService NavigationService { get; }

        public List<MieiDocumenti> Documenti { get; set; }

        async Task ExecuteLoadDocumenti()
        {
            // With no parameters or no parent, the screen closes itself instead of showing an
            // empty list.
            CurrentFolder = this.Parameters?.Parent;
            if(CurrentFolder != null)
            {
                AddHistory(CurrentFolder);
                var documenti = await LoadFolder(CurrentFolder);
                // Filled on the main thread, as NavigateToDirectory does, so the screen's first
                // layout never runs between the fill and this update.
                InvokeOnMainThread(() =>
                {
                    Documenti.AddRange(documenti);
                    OnUIUpdate?.Invoke();
                });
            }
            else
            {
                GoBack();
            }
        }

        public void GoBack()
        {
            CloseCommand.Execute(this);
        }


        /// <summary>
        /// The file id is logged as a Guid only when it parses as one; any other string, or null,
        /// is logged as a null id. The cast requires the resolved store to be a
        /// DataStoreMieiDocumenti.
        /// </summary>
        private async Task ExecuteLogDocumenti(string idFile, string pathFile, string tipoOperazione, string testoRicerca)
        {
            Guid? identificativoGUIDFile = null;
            Guid identificativoGUIDFileBuffer = Guid.NewGuid();
            if (Guid.TryParse(idFile, out identificativoGUIDFileBuffer))
                identificativoGUIDFile = identificativoGUIDFileBuffer;
            await ((DataStoreMieiDocumenti)DataStore).Log(identificativoGUIDFile, pathFile, tipoOperazione, testoRicerca);
        }

        public void DowloadFileFS(string iD, string path, string titolo)
        {
            // The file is requested from the app API's Files endpoint by id. The user's access
            // token is sent as a bearer header so the web view can authenticate the request.
            var url = $"{StaticConf.SyncServiceNames.ServerAppAPI}Files?id={iD}";
            Dictionary<string, string> headers = new Dictionary<string, string>
            {
                { "Authorization", "Bearer " + AppManager.Instance.JustUserPreferences.AccessToken }
            };
            var parameters = new WebViewModel.Params(url, headers);
            this.ShowViewModel<WebViewModel, WebViewModel.Params>(parameters);

            // The log call runs on a background task that is not awaited. The web view opens
            // without waiting for it, and a failure in logging does not reach this method.
            Task.Run(async () =>
            {
                await ExecuteLogDocumenti(iD, null, Localization.AppResources.MieiDocumentiDetailViewModel_TipoOperazione, null);
            });
        }
        
        /// <summary>
        /// Deduplicates by ID, so revisiting a folder leaves History unchanged and entries keep the
        /// order of their first visit.
        /// </summary>
        private void AddHistory(MieiDocumenti item)
        {
            if (!History.Any(X => X.ID == item.ID))
            {
                History.Add(item);
            }
        }

        private async Task<IEnumerable<MieiDocumenti>> LoadFolder(MieiDocumenti item)
        {
            return await DataStore.GetItemsAsyncFromReferenceID(item.ID, false);
        }


        public void NavigateToDirectory(MieiDocumenti folder)
        {
            OnLoadingStart?.Invoke();
            Task.Run(async () =>
            {
                return await LoadFolder(folder);
            }).ContinueWith((t) =>
            {
                // main thread
                InvokeOnMainThread(() =>
                {
                    // If the load failed, the current list, folder and history stay as they were;
                    // only the loading indicator is ended.
                    if (t.IsFaulted)
                    {
                        OnLoadingEnd?.Invoke();
                        return;
                    }
                    AddHistory(folder);
                    Documenti.Clear();
                    // A failed load has already returned above, so t.Result holds the loaded items.
                    Documenti.AddRange(t.Result);
                    CurrentFolder = folder;
                    OnLoadingEnd?.Invoke();
                    OnUIUpdate?.Invoke();
                });
            });
        }

        public class Param : VQMvxParams
        {
            public Param(MieiDocumenti item)
            {
                Parent = item;
            }

            public MieiDocumenti Parent { get; }
        }


    }
}
