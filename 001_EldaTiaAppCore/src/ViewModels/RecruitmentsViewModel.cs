/*
 * Loads the locally stored recruitments, asks the server for the current state of those that
 * already have a recruitment code or a stored state, and exposes the merged list for display.
 * Refresh calls LoadRecruitments, which reads the repository into listaR. When there are entries,
 * it starts GetStatoReclutamenti, which splits listaR into synced and unsynced groups, sets state
 * and description text, saves rows the server updated, and assigns the combined list to
 * RecruitmentItems before raising OnSyncEnd. Navigation methods set _isNavigationActive so that a
 * later state refresh skips the server call, and Activate clears that flag again.
 */
#region "Import"

using System;
using System.Collections.Generic; 
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using static EldaTia.App.Core.Repositories.DBRepository;
using MvvmCross;
#endregion

namespace EldaTia.App.Core.ViewModels 
{
    public class RecruitmentsViewModel : JustViewModelBase
    {
        #region "Private properties"

        /// <summary>
        /// Backing list for RecruitmentItems; the setter keeps it sorted newest first by CREATO_IL.
        /// </summary>
        private List<Reclutamento> _recruitmens;
        /// <summary>
        /// Holds a deferred ordering query set by LoadRecruitments, so Count() there and the
        /// foreach in GetStatoReclutamenti each enumerate it again.
        /// </summary>
        private IEnumerable<Reclutamento> listaR;
        /// <summary>
        /// True once a navigation to a detail page has started; while true, GetStatoReclutamenti
        /// skips the server state request.
        /// </summary>
        private bool _isNavigationActive;

        #endregion

        #region "Public properties"

        public List<Reclutamento> RecruitmentItems
        {
            get => _recruitmens;
            // Any assigned list is copied by ToList into a new list sorted by CREATO_IL
            // descending, so the synced-then-unsynced order built by GetStatoReclutamenti is
            // replaced; null stays null.
            private set
            {
                if (value != null)
                {
                    _recruitmens = value.OrderByDescending(ev => ev.CREATO_IL).ToList();
                }
                else
                {
                    _recruitmens = null;
                }
                    
            }
        }

        #endregion

        #region "Constructors"

        public RecruitmentsViewModel()
        {

        }

        #endregion

        #region "Public functions"

        public override void Activate()
        {
            base.Activate(); 
            // Clears the flag so that, after returning to this page, the next state refresh calls
            // the server again.
            _isNavigationActive = false;
            // Removing before adding keeps a single subscription even when Activate runs more than
            // once.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
            // Starts with an empty list so LoadRecruitments can call Clear on it when the
            // repository has no items.
            RecruitmentItems = new List<Reclutamento>();
        }

        public override void Dispose()
        {
            base.Dispose();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
        }


        public override void Refresh()
        {
            base.Refresh();
            // LoadRecruitments may return before the server answer arrives, so IsThereSomeToSync
            // runs without waiting for the state refresh.
            LoadRecruitments();
            IsThereSomeToSync(true, false);
        }

        #endregion

        #region "Private functions"

        public void LoadRecruitments()
        {
            listaR = DBReclutamentoRepo.GetItems().OrderByDescending(p => p.COGNOME);
            // With no local items the list is emptied and OnSyncEnd is raised here; otherwise
            // GetStatoReclutamenti raises it when it finishes.
            if (listaR.Count() > 0) 
            {
                // GetStatoReclutamenti is async void, so LoadRecruitments returns without waiting
                // for it.
                GetStatoReclutamenti();
            }
            else
            {
                RecruitmentItems.Clear();
                OnSyncEnd?.Invoke();
            }           
        }

        /// <summary>
        /// Example: A has COD_INC_RECL, B has only RECLUTAMENTO_STATO, C has neither. A and B go to
        /// the synced group; C goes to the unsynced group and becomes NOT_SYNCED. The combined list
        /// is A, B, C before the RecruitmentItems setter re-sorts it by CREATO_IL.
        /// </summary>
        private async void GetStatoReclutamenti()
        {
            List<Reclutamento> listaReclutamentiSincronizzati = new List<Reclutamento>();

            List<Reclutamento> listaReclutamentiNonSincronizzati = new List<Reclutamento>();
            foreach (var reclutamento in listaR)
            {
                // An item counts as synced when it has either a recruitment code or a stored
                // state.
                if (!string.IsNullOrEmpty(reclutamento.COD_INC_RECL) || !string.IsNullOrEmpty(reclutamento.RECLUTAMENTO_STATO))
                {
                    listaReclutamentiSincronizzati.Add(reclutamento);
                }
                else
                {
                    listaReclutamentiNonSincronizzati.Add(reclutamento);
                }
            }

            // The server is called only when there are synced items and no navigation to a detail
            // page has been started.
            if (listaReclutamentiSincronizzati.Count > 0 && !_isNavigationActive)
            {
                //Effettuo sync reclutamenti per stato
                var list = listaReclutamentiSincronizzati.Where(p => p.CanEdit()).Select(p => p.GUID_RECLUTAMENTO).ToList();
                if (list == null)
                    list = new List<Guid>();

                // Only the GUIDs of synced items that CanEdit() accepts are sent, together with
                // the company code from the sync properties; the list may be empty.
                ReclutamentiStatiSync rss = new ReclutamentiStatiSync
                {
                    COD_AZI = AppManager.Instance.SyncPropertiesJust.CodAzienda,
                    LIST_GUID_RECLUTAMENTO = list
                };
                // The awaited tuple carries the server states in Item1 and an error message in
                // Item2.
                var result = await AttachLoading(() =>
                {
                    return AppManager.Instance.SyncAllData.RecuperaListStatoReclutamento(rss);
                });
                
                // A non-empty error shows a seven-second alert and labels every synced item with
                // the offline state text; nothing is saved to the repository in this branch.
                if(!string.IsNullOrEmpty(result.Item2))
                {
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, result.Item2,
                                Config.LanguageKeys.MessageType.Error, TimeSpan.FromSeconds(7));

                    foreach (Reclutamento reclutamentoOffline in listaReclutamentiSincronizzati)
                    {
                        reclutamentoOffline.RECLUTAMENTO_DESCRIZIONE = AppResources.RecruitmentsViewModel_OfflineRecruitmentState;
                    }
                }
                else
                {
                    
                    // Items already stored with state S get their description first; a matching
                    // server entry below can overwrite it.
                    foreach (Reclutamento reclutamento in listaReclutamentiSincronizzati.Where(p => p.RECLUTAMENTO_STATO == "S").ToList())
                    {
                        reclutamento.RECLUTAMENTO_DESCRIZIONE = AppResources.RecruitmentsViewModel_ElaboratedNRecruited;
                    }
                                   
                    foreach (var reclutamentoStao in result.Item1)
                    {
                        // A server entry matches only on both GUID_RECLUTAMENTO and COD_AZI;
                        // unmatched entries are ignored, and only matched items are saved.
                        var reclutamento = listaReclutamentiSincronizzati.Where(p => p.GUID_RECLUTAMENTO == reclutamentoStao.GUID_RECLUTAMENTO 
                            && p.COD_AZI == reclutamentoStao.COD_AZI).FirstOrDefault();
                        if (reclutamento != null)
                        {
                            // An empty server state becomes NOT_SYNCED, and an empty server
                            // description falls back to the not-synced text whatever the state.
                            reclutamento.RECLUTAMENTO_STATO = !string.IsNullOrEmpty(reclutamentoStao.ID_STATO) ? reclutamentoStao.ID_STATO : "NOT_SYNCED";
                            reclutamento.RECLUTAMENTO_DESCRIZIONE = !string.IsNullOrEmpty(reclutamentoStao.DESCRIZIONE_STATO)
                                ? setDescrizioneStato(reclutamento.RECLUTAMENTO_STATO, reclutamentoStao.DESCRIZIONE_STATO) : AppResources.RecruitmentsViewModel_NotSynced ;
                            DBReclutamentoRepo.SaveItem(reclutamento);
                        }
                    }
                }
              
            }

            // Effettuo gestione stati per reclutamenti non sincronizzati
            if (listaReclutamentiNonSincronizzati.Count > 0)
            {
                // Unsynced items are not sent to the server; their state is changed in memory
                // only, without SaveItem.
                foreach(Reclutamento reclutamentoNoSync  in listaReclutamentiNonSincronizzati)
                {
                    reclutamentoNoSync.RECLUTAMENTO_STATO = "NOT_SYNCED";
                    reclutamentoNoSync.RECLUTAMENTO_DESCRIZIONE = AppResources.RecruitmentsViewModel_NotSynced;
                }
            }

            // Effettuo gestione per reclutamenti "editabili" e senza codice reclutamento
            foreach (Reclutamento reclutamento in listaReclutamentiSincronizzati)
            {
                // This runs after the server update, so an editable item with a null COD_INC_RECL
                // ends as NOT_SYNCED even if the server returned a state for it; an empty but
                // non-null code does not match.
                if (reclutamento.CanEdit() && reclutamento.COD_INC_RECL == null)
                {
                    reclutamento.RECLUTAMENTO_STATO = "NOT_SYNCED";
                    reclutamento.RECLUTAMENTO_DESCRIZIONE = AppResources.RecruitmentsViewModel_NotSynced;
                }
            }

            //Unico datasource
            foreach (var recNoCync in listaReclutamentiNonSincronizzati)
            {
                // Appends the unsynced items after the synced ones to form the single list given
                // to RecruitmentItems.
                listaReclutamentiSincronizzati.Add(recNoCync);
            }

            // The setter re-sorts by CREATO_IL, so this assignment also fixes the display order.
            RecruitmentItems = listaReclutamentiSincronizzati;
            OnSyncEnd?.Invoke();
        }

        /// <summary>
        /// Fetches one recruitment's state by GUID, where Item1 is the state and Item2 the
        /// description; the item is updated and saved only when the tuple is non-null and
        /// IsValid_RECLUTAMENTO_STATO accepts Item1.
        /// </summary>
        private async Task GetStatoReclutamento(Reclutamento item)
        {
            var stato = await AppManager.Instance.WebApiHelper.GetStatoReclutamento(item.GUID_RECLUTAMENTO);
            if(stato != null && Reclutamento.IsValid_RECLUTAMENTO_STATO(stato.Item1))
            {
                item.RECLUTAMENTO_STATO = stato.Item1;
                item.RECLUTAMENTO_DESCRIZIONE = stato.Item2;
                DBReclutamentoRepo.SaveItem(item);
            }
        }

        public void GoToRecruitmenDataPage()
        {
            ShowViewModel<RecruitmentDataViewModel>();
            // Set after the navigation call, so refreshes of this page skip the server request
            // until Activate clears the flag.
            _isNavigationActive = true;
        }

        public async void GoToRecruitmenDocumentsGridPage(Reclutamento item)
        {
            // The state is fetched and saved before navigating, so the documents page gets the
            // item with its latest valid state.
            await GetStatoReclutamento(item);
            var parameters = new RecruitmentDocumentsViewModel.Paramters() { _reclutamento = item };
            ShowViewModel<RecruitmentDocumentsViewModel,RecruitmentDocumentsViewModel.Paramters>(parameters);
            _isNavigationActive = true;
        }

        /// <summary>
        /// Returns the server description unchanged, except for state A, which gets a localized
        /// text instead.
        /// </summary>
        private string setDescrizioneStato(string RECLUTAMENTO_STATO,string DESCRIZIONE_STATO)
        {
            string descrizione = DESCRIZIONE_STATO;
            if(RECLUTAMENTO_STATO == "A")
            {
                descrizione = AppResources.RecruitmentsViewModel_InviatoAlComputer;
            }

            return descrizione;
        }

        #endregion



    }
}
