/*
 * Drives the detail screen of one special sale. It keeps the selected sales week and sends add,
 * reduce and cancel requests for that week through SyncAllData. After a change it re-reads the
 * quantity and pushes it to the view through OnQuantityPropertyChanged. Errors come back as
 * strings and are shown through OnAlertMessage under a title translated in the constructor. Init
 * and Refresh both pick the first week of the item's list, but Refresh does so only when no week
 * is set yet, so a week chosen through SetSelectSettimana survives later refreshes.
 */
using static EldaTia.App.Core.Config.LanguageKeys;
using EldaTia.App.Core.DataModels;
using MvvmCross;

using System;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// ViewModels class for SpecialSale Detail Screen
    /// </summary>
    public class SpecialSaleDetailViewModel : JustViewModelBase<SpecialSaleDetailViewModel.Params>
    {
        #region Action

        /// <summary>
        /// Raised with the new quantity each time GetItemCount succeeds, so the view can show it.
        /// </summary>
        public Action<int> OnQuantityPropertyChanged;
        #endregion

        #region Field

        /// <summary>
        /// Backing store for itemCount, written only by GetItemCount after a successful GetAmount
        /// call; it stays 0 until then.
        /// </summary>
        private int _itemCount;
        /// <summary>
        /// Id della settimana di vendita selezionata
        /// </summary>
        public string currentWeekSelect;
        /// <summary>
        /// Title used by every alert on this screen, filled by TranslateView.
        /// </summary>
        private string msg_TitleInfo;
        #endregion

        #region Property
        public int itemCount
        {
            get { return _itemCount; }
        }
        #endregion

        #region Constructor
        public SpecialSaleDetailViewModel() : base()
        {
            TranslateView();
        }

        #endregion

        #region Override

        public override void TranslateView()
        {
            base.TranslateView();
            msg_TitleInfo = TextSource.GetText("Msg_Title_Info");
        }
        protected override void Init(Params parameter)
        {
            // The week list comes from the item passed in Params; with a null or empty list no
            // week is selected and currentWeekSelect stays null.
            if (Parameters.SpecialSaleItem.GetArrayListaSettimane() != null && Parameters.SpecialSaleItem.GetArrayListaSettimane().Length > 0)
            {
                SetSelectSettimana(Parameters.SpecialSaleItem.GetArrayListaSettimane()[0]);
            }
        }
        public override void Activate()
        {
            base.Activate();
            // Attached here and detached in Dispose, so the handler is only live while the screen
            // is active.
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage += HandleTokenValidityMessage;
        }
        public override void Refresh()
        {
            //se non sono ancora stato settato l'id della settimana lo seleziono
            if (Parameters != null && Parameters.SpecialSaleItem != null)
            {
                // The empty check on currentWeekSelect keeps a week already chosen; only an unset
                // week falls back to the first one.
                if (Parameters.SpecialSaleItem != null && Parameters.SpecialSaleItem.GetArrayListaSettimane() != null && Parameters.SpecialSaleItem.GetArrayListaSettimane().Length > 0 && string.IsNullOrEmpty(currentWeekSelect))
                {
                    SetSelectSettimana(Parameters.SpecialSaleItem.GetArrayListaSettimane()[0]);
                }
            }
            base.Refresh();
        }

        #endregion
        #region Method
        public void SetSelectSettimana(string settianaVendita)
        {
            currentWeekSelect = settianaVendita;
        }

        #endregion

        #region Dispose
        public override void Dispose()
        {

            base.Dispose();
            AppManager.Instance.WebApiHelper.OnTokenValidityMessage -= HandleTokenValidityMessage;
        }

        #endregion

        #region Button
        public async void OnAddButtonPressed(int value)
        {

            // true marks an increase; GetConferma returns an error text, and a null or empty
            // result is treated as success and triggers a quantity reload.
            var ret = await AttachLoading(() => AppManager.Instance.SyncAllData.GetConferma(Parameters.SpecialSaleItem, value, true, currentWeekSelect));

            if (!string.IsNullOrEmpty(ret))
            {
                // Error alerts stay 5 seconds here and 7 seconds in the reduce and cancel
                // handlers.
                OnAlertMessage?.Invoke(msg_TitleInfo, ret, MessageType.Error, TimeSpan.FromSeconds(5));
            }
            else
            {
                GetItemCount();

            }
        }
        public async void OnReduceButtonPressed(int value)
        {
            var ret = await AttachLoading(() => AppManager.Instance.SyncAllData.GetConferma(Parameters.SpecialSaleItem, value, false, currentWeekSelect));
            if (!string.IsNullOrEmpty(ret))
            {
                OnAlertMessage?.Invoke(msg_TitleInfo, ret, MessageType.Error, TimeSpan.FromSeconds(7));
            }
            else
            {
                GetItemCount();
            }
        }
        public async void OnCancelButtonPressed()
        {
            // Unlike add and reduce, a returned text is shown as information, and the count is
            // re-read whether or not any text came back.
            var ret = await AttachLoading(() => AppManager.Instance.SyncAllData.BtnAnnulla_Clicked(Parameters.SpecialSaleItem, currentWeekSelect));
            if (!string.IsNullOrEmpty(ret))
            {
                OnAlertMessage?.Invoke(msg_TitleInfo, ret, MessageType.Info, TimeSpan.FromSeconds(7));
            }
            GetItemCount();
        }
        #endregion

        #region api

        public async void GetItemCount()
        {
            // GetAmount returns a tuple: Item1 is the success flag, Item2 the quantity and Item3
            // the error text shown on failure.
            var res = await AttachLoading(() => AppManager.Instance.SyncAllData.GetAmount(Parameters.SpecialSaleItem, currentWeekSelect));
            if (res.Item1)
            {
                _itemCount = res.Item2;
                OnQuantityPropertyChanged?.Invoke(_itemCount);
            }
            else
            {
                OnAlertMessage?.Invoke(msg_TitleInfo, res.Item3, MessageType.Error, TimeSpan.FromSeconds(7));
            }
        }

        #endregion
        public class Params : VQMvxParams
        {
            public VenditeSpecialiAttiveTotali SpecialSaleItem { get; set; }

            public Params(VenditeSpecialiAttiveTotali specialSaleItem)
            {
                SpecialSaleItem = specialSaleItem;
            }
        }
    }
}
