/*
 * Loads the special sales list through SyncAllData on Refresh and reports the outcome. An error
 * text fills NoItemText and raises an error alert; an empty result raises an info alert and leaves
 * an empty list; OnSyncEnd is raised in both branches. Opening a detail sets _isNavigationActive,
 * which makes the next Refresh skip the reload, and Activate clears it again.
 */
using static EldaTia.App.Core.Config.LanguageKeys;
using EldaTia.App.Core.DataModels;
using System;
using System.Collections.Generic;
using Tab_SpecialSales = EldaTia.App.Core.DataModels.VenditeSpecialiAttiveTotali;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// ViewModels class for Special Sales Screen
    /// </summary>
    public class SpecialSalesViewModel : JustViewModelBase
    {
        #region Property

        /// <summary>
        /// the list of all of the special sales that the page contains.
        /// </summary>
        public List<Tab_SpecialSales> SalesItems { get; set; }

        /// <summary>
        /// A text string that displays if the special sales could not be loaded.
        /// </summary>
        public string NoItemText { get; private set; }

        /// <summary>
        /// Passed to GetSpecialSales; the image subclass sets it true to include closed sales.
        /// </summary>
        protected bool LoadClosedVs { get; set; }
        #endregion

        #region Field
        protected bool _isNavigationActive;
        #endregion

        #region Constructor
        public SpecialSalesViewModel() : base()
        {
            SalesItems = new List<Tab_SpecialSales>();
        }

        #endregion

        #region Override

        public override void Activate()
        {
            base.Activate();
            NoItemText = string.Empty;

            // Removing before adding keeps a single subscription when Activate runs more than
            // once.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
            _isNavigationActive = false;
        }

        public override void Dispose()
        {

            base.Dispose();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;


        }
        public override async void Refresh()
        {
            base.Refresh();
            if (!_isNavigationActive)
            {
                // The list is emptied before the await, so bindings see no items while loading.
                SalesItems.Clear();
                var res = await AttachLoading(() => AppManager.Instance.SyncAllData.GetSpecialSales(LoadClosedVs));
                // GetSpecialSales returns a tuple of the sales list and an error text; any
                // non-empty text counts as failure.
                if (!string.IsNullOrEmpty(res.Item2))
                {
                    OnAlertMessage?.Invoke(TextSource.GetText("Msg_Title_Info"), res.Item2, MessageType.Error, TimeSpan.FromSeconds(7));
                    NoItemText = TextSource.GetText("CheckInternetConnection");
                    OnSyncEnd?.Invoke();
                }
                else
                {
                    SalesItems = res.Item1;
                    // A null result is replaced with an empty list so bindings never receive null.
                    if (SalesItems == null || SalesItems.Count == 0)
                    {
                        NoItemText = string.Empty; // non serve se poi riceve comunque un alert
                        SalesItems = new List<Tab_SpecialSales>();


                        OnAlertMessage?.Invoke(TextSource.GetText("Msg_Title_Info"), TextSource.GetText("NoSpecialSales"), MessageType.Info);


                    }
                    OnSyncEnd?.Invoke();
                }
            }

        }
        #endregion

        #region Method

        /// <summary>
        /// Virtual so the image variant can open a different detail view model with the same
        /// Params.
        /// </summary>
        public virtual void GoToSpecialSaleDetailPage(Tab_SpecialSales item)
        {
            SpecialSaleDetailViewModel.Params p = new SpecialSaleDetailViewModel.Params(item);
            ShowViewModel<SpecialSaleDetailViewModel, SpecialSaleDetailViewModel.Params>(p);
            _isNavigationActive = true;
        }
        #endregion
    }
}
