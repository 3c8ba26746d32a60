/*
 * Shows the orders for the code in Param.CodInc, paging them through an OrdersItemFetchableList,
 * and decides whether the new-order and program-only controls are visible. LoadOrder runs on a
 * background task. A first load counts the items and fetches only when there are some, while a
 * refresh re-reads only when the known count is above zero. The visibility flags come from the
 * cached Home configuration and are recalculated on activation and on refresh.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Repositories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class OrdersViewModel : JustViewModelBase<OrdersViewModel.Param>
    {
        public Action OnGetButtonsVisibility;

        public IDataStore<Order> DataStore => MvvmCross.Mvx.IoCProvider.Resolve<IDataStore<Order>>();
        public IMvxNavigationService NavigationService { get; }
        public IWebApiConfigurations WebApiConfigurations { get; }

        public bool ShowNewOrder { get; set; }
        public bool ShowOnlyProgram { get; set; }

        public OrdersItemFetchableList Orders { get; } = new OrdersItemFetchableList();

        public OrdersViewModel(IMvxNavigationService navigationService, IWebApiConfigurations webApiConfigurations)
        {
            NavigationService = navigationService;
            WebApiConfigurations = webApiConfigurations;
        }

        public void GoToOrder(Order orderToShow)
        {
            // Only the order's CodWeek is passed on; the other arguments are fixed values.
            GoToOrderInc(true, null, null, orderToShow.CodWeek, false);
        }

        public override void Activate()
        {
            base.Prepare();
            
            new Task(() => 
            {
                this.SetFabVisibility();
            }).Start();
        }

        public override void Refresh()
        {
            base.Refresh();

            new Task(() =>
            {
                this.SetFabVisibility();
                // Raised from the background task after the flags are set, not on the main thread.
                OnGetButtonsVisibility?.Invoke();
            }).Start();
        }

        private void SetFabVisibility()
        {
            // When not logged in, both flags keep whatever values they already had.
            if (StaticConf.isLogged == true)
            {
                var responseCount = WebApiConfigurations.GetValue<HomeDataModel>("Home");
                // A missing Home entry or Orders section leaves both flags false.
                ShowNewOrder = (responseCount?.Orders?.IsShowNewOrder).GetValueOrDefault();
                ShowOnlyProgram = responseCount?.Orders?.IsShowOnlyProgram ?? false;
            }
        }


        // load the order
        public void LoadOrder(bool isRefreshList)
        {
            this.OnLoadingStart?.Invoke();

            Task.Run(() => {
                try {
                    if (!isRefreshList)
                    {
                        this.InizializeOrders();
                    }
                    else
                    {
                        this.RefreshOrders();
                    }

                    // and finally update the view
                    OnUIUpdate.Invoke();
                }
                finally
                {
                    // The finally block ends the loading indicator even when a command or the UI
                    // update throws.
                    this.OnLoadingEnd?.Invoke();
                }
            });
        }


        // refresh the order
        private void RefreshOrders()
        {
            // When MaxLoadableItemsCount is zero or below, no refresh is sent.
            if (this.Orders.MaxLoadableItemsCount > 0)
                this.Orders.RefreshItemsCommand.Execute(this.Parameters.CodInc);
        }


        // get the order
        private void InizializeOrders()
        {
            // Counting runs first because the fetch below is attempted only when the count is
            // above zero.
            this.Orders.CountItemsCommand.Execute(this.Parameters.CodInc);

            if (this.Orders.MaxLoadableItemsCount > 0)
            {
                this.FetchOrders();
            }
        }

        // fetch the order
        public void FetchOrders()
        {
            this.Orders.FetchItemsCommand.Execute(this.Parameters.CodInc);
        }


        public class Param : VQMvxParams
        {
            public string CodInc;

            public Param(string codInc = null)
            {
                // A null code falls back to AppManager's SyncPropertiesJust.CodIncaricata, read
                // when the Param is constructed.
                CodInc = codInc ?? AppManager.Instance.SyncPropertiesJust.CodIncaricata;
            }
        }
    }
}
