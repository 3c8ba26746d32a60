using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Localization;
using AnalyticsTrack.SDK.Enums;
using Microsoft.Maui.Devices.Sensors;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Advanced customer search. The filters live in Parameters.Configuration; StartAdvancedSearch
    /// sends them with the current position to the server and publishes the result list, with the
    /// configuration that produced it, as a ClientiFiltersAppliedMessage. The quick party builds
    /// this view model in code and starts the search without showing it.
    /// </summary>
    public class AdvancedSearchViewModel : JustLocationViewModelBase<AdvancedSearchViewModel.Param>
    {
        /// <summary>
        /// Code of the first entry of ProdottiList and FamiglieList, the "none" choice that clears
        /// the product or family filter.
        /// </summary>
        public const string NESSUN_FILTRO_CODE = "0";

        /// <summary>
        /// Values behind the positions of the view's selectors; -1 means no limit. The "no limit"
        /// entry is the first of ContactMonthsValues but the last of DistanceValues and
        /// LimitResultsValues.
        /// </summary>
        public int[] ContactMonthsValues { get; } = new int[] { -1, 1, 2, 3, 6, 12, 24 };
        public int[] DistanceValues { get; } = new int[] { 1, 2, 5, 10, 20, 50, -1 };
        public int[] LimitResultsValues { get; } = new int[] { 10, 20, 50, 100, -1 };

        /// <summary>
        /// Raised once the product and family lists have been filled from the server. It is raised
        /// off the UI thread.
        /// </summary>
        public Action OnProdottiRetrieved;

        public List<FiltroItem> ProdottiList { get; private set; } = new List<FiltroItem>();
        public List<FiltroItem> FamiglieList { get; private set; } = new List<FiltroItem>();

        /// <summary>
        /// Every tag used on the customers, once each, sorted.
        /// </summary>
        public List<string> AllTags { get; private set; } = new List<string>();

        /// <summary>
        /// Average number of characters of the tags, 0 without tags; the view uses it to estimate
        /// the width of a tag chip.
        /// </summary>
        public double AvgTagsLenght => AllTags.Count > 0 ? AllTags.Average(tag => tag.Length) : 0;

        private int tagsForRow = 1;
        private bool prodottiRequested = false;

        public AdvancedSearchViewModel()
        {
        }

        public override void Activate()
        {
            base.Activate();
            AllTags = ApplicationDataContext.CtxV2Extender.ClienteTagRepo.GetAllTags();
        }

        /// <summary>
        /// The product lists are asked for once, on the first refresh, in the background.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            if (!prodottiRequested)
            {
                prodottiRequested = true;
                _ = LoadProdotti();
            }
        }

        public void SetCurrentLocation(Location location)
        {
            CurrentLocation = location;
        }

        #region Filters

        public void ApplyRecentFilter(int months)
        {
            Parameters.Configuration.RecentFilterMonths = months;
        }

        public void ApplyDistanceFilter(int distance)
        {
            Parameters.Configuration.DistanceFilter = distance;
        }

        public void LimitResults(int limit)
        {
            Parameters.Configuration.LimitResults = limit;
        }

        public void ApplyTagFilter(string tag)
        {
            if (!Parameters.Configuration.TagList.Contains(tag))
            {
                Parameters.Configuration.TagList.Add(tag);
            }
        }

        public void RemoveTagFilter(string tag)
        {
            Parameters.Configuration.TagList.Remove(tag);
        }

        /// <summary>
        /// Puts back a fresh configuration; only the quick party flag is kept.
        /// </summary>
        public void ResetAllFilters()
        {
            Parameters.Configuration = new AdvancedSearchConfiguration { IsSpeedParty = Parameters.Configuration.IsSpeedParty };
        }

        #endregion

        #region Tags rows

        /// <summary>
        /// Works out how many tag chips of average width, each followed by the spacing, fit in the
        /// usable width of a row; at least one, so a very long tag still gets its own row.
        /// </summary>
        public void InitializeTagsForRow(int width, int tagAvgWidth, int tagSpacing)
        {
            tagsForRow = Math.Max(1, width / (tagAvgWidth + tagSpacing));
        }

        public int GetTagsNumRows()
        {
            return (AllTags.Count + tagsForRow - 1) / tagsForRow;
        }

        public List<string> GetTagsForRow(int row)
        {
            return AllTags.Skip(row * tagsForRow).Take(tagsForRow).ToList();
        }

        #endregion

        #region Search

        /// <summary>
        /// Needs at least one filter, and a position when the distance filter is set; otherwise an
        /// alert is shown and nothing is asked. Results naming customers not yet on the device
        /// trigger a quick pull of customers and parties first, so every result can be opened.
        /// When the screen was shown (not the quick party) it closes after publishing.
        /// </summary>
        public async void StartAdvancedSearch()
        {
            var configuration = Parameters.Configuration;

            if (!HasFilters(configuration))
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info, TextSource.GetText("SelezionaFiltro"), LanguageKeys.MessageType.Info);
                return;
            }

            if (configuration.DistanceFilter != -1 && CurrentLocation == null)
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, TextSource.GetText("ErrorPositionNeeded"), LanguageKeys.MessageType.Error);
                return;
            }

            List<AdvancedSearchClienteModel> clienti = null;
            try
            {
                clienti = await AttachLoading(async () =>
                {
                    var result = await AppManager.Instance.WebApiHelper.AdvancedSearchClienti(GetSearchParams(configuration));
                    if (result != null && result.Count > 0 && ApplicationDataContext.CtxV2Extender.ClienteRepo.ListContainsNewItems(result.Select(c => c.IdCliente).ToList()))
                    {
                        await AppManager.Instance.SyncAllData.FastPullOnlyClientsAndParties();
                    }
                    return result;
                });
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione StartAdvancedSearch()", ex.StackTrace, AnalyticsLevels.ERROR);
            }

            if (clienti == null)
            {
                OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, TextSource.GetText("ErroreRicerca"), LanguageKeys.MessageType.Error);
                return;
            }

            MessengerInstance.Publish(new ClientiFiltersAppliedMessage(this, clienti, configuration));

            if (!configuration.IsSpeedParty)
            {
                CloseViewModel();
            }
        }

        /// <summary>
        /// Result limit and order alone do not make a search.
        /// </summary>
        private bool HasFilters(AdvancedSearchConfiguration configuration)
        {
            return configuration.DistanceFilter != -1
                || configuration.RecentFilterMonths != -1
                || configuration.ProdottoSelected != null
                || configuration.FamigliaSelected != null
                || configuration.TagList.Count > 0;
        }

        /// <summary>
        /// One pair per filter, always all of them: -1 means no limit and null means no product,
        /// family or position.
        /// </summary>
        private List<KeyValuePair<string, object>> GetSearchParams(AdvancedSearchConfiguration configuration)
        {
            return new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>("Latitude", CurrentLocation?.Latitude),
                new KeyValuePair<string, object>("Longitude", CurrentLocation?.Longitude),
                new KeyValuePair<string, object>("DistanceFilter", configuration.DistanceFilter),
                new KeyValuePair<string, object>("RecentFilterMonths", configuration.RecentFilterMonths),
                new KeyValuePair<string, object>("LimitResults", configuration.LimitResults),
                new KeyValuePair<string, object>("CodArt", configuration.ProdottoSelected?.Code),
                new KeyValuePair<string, object>("CodFamiglia", configuration.FamigliaSelected?.Code),
                new KeyValuePair<string, object>("TagList", configuration.TagList),
                new KeyValuePair<string, object>("Ordinamento", configuration.Ordinamento.ToString()),
            };
        }

        /// <summary>
        /// Both lists start with the "none" entry, then one entry per product code or family code,
        /// by name. On failure the error is tracked and the lists stay empty.
        /// </summary>
        private async Task LoadProdotti()
        {
            try
            {
                var prodotti = await AppManager.Instance.WebApiHelper.GetProdottiTavoletta() ?? new List<ProdottoTavolettaModel>();

                var prodottiList = new List<FiltroItem> { new FiltroItem(NESSUN_FILTRO_CODE, AppResources.GenericMultiFile_Nessuna) };
                prodottiList.AddRange(prodotti.GroupBy(p => p.CodArt)
                                              .Select(g => new FiltroItem(g.Key, g.First().DescArt))
                                              .OrderBy(item => item.Name));

                var famiglieList = new List<FiltroItem> { new FiltroItem(NESSUN_FILTRO_CODE, AppResources.GenericMultiFile_Nessuna) };
                famiglieList.AddRange(prodotti.Where(p => !string.IsNullOrEmpty(p.CodFamiglia))
                                              .GroupBy(p => p.CodFamiglia)
                                              .Select(g => new FiltroItem(g.Key, g.First().DescrFamiglia))
                                              .OrderBy(item => item.Name));

                ProdottiList = prodottiList;
                FamiglieList = famiglieList;
                OnProdottiRetrieved?.Invoke();
            }
            catch (Exception ex)
            {
                Utilities.Analytics.Track(ex.Message, GetType().Name + " Funzione LoadProdotti()", ex.StackTrace, AnalyticsLevels.ERROR);
            }
        }

        #endregion

        #region Params

        /// <summary>
        /// A null configuration, as passed before the first search, starts with no filters.
        /// </summary>
        public class Param : VQMvxParams
        {
            public AdvancedSearchConfiguration Configuration { get; set; }

            public Param(AdvancedSearchConfiguration configuration)
            {
                Configuration = configuration ?? new AdvancedSearchConfiguration();
            }
        }

        /// <summary>
        /// Filters of one search. Distances are in km, RecentFilterMonths is the number of months
        /// within which the last contact must fall; -1 means no limit for both and for
        /// LimitResults.
        /// </summary>
        public class AdvancedSearchConfiguration
        {
            public int DistanceFilter { get; set; } = -1;
            public int RecentFilterMonths { get; set; } = -1;
            public int LimitResults { get; set; } = -1;
            public FiltroItem ProdottoSelected { get; set; }
            public FiltroItem FamigliaSelected { get; set; }
            public List<string> TagList { get; set; } = new List<string>();
            public OrdinamentoEnum Ordinamento { get; set; }
            public bool IsSpeedParty { get; set; }
        }

        /// <summary>
        /// A product or a family as offered in the filter pickers.
        /// </summary>
        public class FiltroItem
        {
            public string Code { get; set; }
            public string Name { get; set; }

            public FiltroItem(string code, string name)
            {
                Code = code;
                Name = name;
            }
        }

        #endregion
    }
}
