/*
 * Shows a paged list of orders and, when allowed, a floating button for a program or a new order.
 * The _initView flag separates the first load from returns to the screen. OnResume loads orders
 * when the screen is new or the view model reports a saved order. UIUpdate then builds a fresh
 * adapter on first load, and later asks the existing one to refresh. Tapping the last row while
 * more items remain fetches the next page instead of opening an order.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using MvvmCross;
using System;
using static EldaTia.App.Core.ViewModels.OrdersViewModel;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = nameof(OrdersActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class OrdersActivity : BasePageActivity<OrdersViewModel>
    {
        ListView listOrder;
        TextView txtEmptyList;
        RelativeLayout layListEmpty;
        /// <summary>
        /// True only until the first pause or navigation away; afterwards updates reuse the
        /// existing adapter.
        /// </summary>
        bool _initView = true;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme has to be applied before base.OnCreate creates the views.
            this.SetTheme(Resource.Style.JustAppTheme);
            base.OnCreate(savedInstanceState);

            this.LayoutInflater.Inflate(Resource.Layout.orders_activity, this.frameLayout);

            SetToolbar();
            InitializeUI();
            SetHandlers();
            // The button exists only if at least one of its two actions is allowed.
            if (this.ViewModel.ShowOnlyProgram || this.ViewModel.ShowNewOrder)
            {
                CreateFabButton(savedInstanceState);
            }
        }

        private void CreateFabButton(Bundle savedInstanceState)
        {
            InitFabActions();
            this.initFab(savedInstanceState);
        }
        /// <summary>
        /// Clears earlier buttons, then adds the program button before the new-order button. A
        /// button's index therefore depends on which flags are set.
        /// </summary>
        private void InitFabActions()
        {
            this.RemoveFabButton();

            if (this.ViewModel.ShowOnlyProgram)
            {
                this.addActionButton(Resource.Drawable.calendar, this.GetString(Resource.String.order_activity_program_project));
            }

            if (this.ViewModel.ShowNewOrder)
            {
                this.addActionButton(Resource.Drawable.pencil, this.GetString(Resource.String.order_activity_new_order_title));
            }

            this.RunOnUiThread(() =>
            {
                this.initFab(null);
                this.fab.Invalidate();
                this.fab.RequestLayout();
                this.fab.BringToFront();

                this.fab.Visibility = ViewStates.Gone;
                // Hiding and then showing the button makes it display again after the rebuild.
                this.fab.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// With both actions, position 0 is the program and 1 is the new order. With only the
        /// new-order action, it is alone at position 0, hence the check in case 0.
        /// </summary>
        protected override void SelectActionButton(int position)
        {
            this.SetNavigationProperty();

            switch (position)
            {
                case 0:
                    if (this.ViewModel.ShowOnlyProgram)
                    {
                        this.ViewModel.GoToOrderProgram(true);
                    }
                    else
                    {
                        this.ViewModel.GoToNewOrder(true);
                    }
                    break;

                case 1:
                    this.ViewModel.GoToNewOrder(true);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Clears _initView so that returning reuses the adapter, and resets the view model's
        /// saved-order state before leaving the screen.
        /// </summary>
        private void SetNavigationProperty()
        {
            _initView = false;
            this.ViewModel.SetOrderSaved(false);
        }

        private void InitializeUI()
        {
            listOrder = FindViewById<ListView>(Resource.Id.orders_list);
            layListEmpty = FindViewById<RelativeLayout>(Resource.Id.lay_no_orders);
            txtEmptyList = FindViewById<TextView>(Resource.Id.txt_no_orders);
        }

        private void SetAdapter()
        {
            var adapter = new OrdersAdapter(this, this.ViewModel.Orders);
            listOrder.Adapter = adapter;
        }

        private void SetHandlers()
        {
            this.listOrder.ItemClick -= OnListItemClick;
            this.listOrder.ItemClick += OnListItemClick;
        }

        private void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int selectIndex = e.Position;
            var adapter = listOrder.Adapter as OrdersAdapter;
            var order = adapter[selectIndex];

            // The last row loads more: with 20 rows shown and 15 still remaining, tapping position
            // 19 fetches the next page for CodInc.
            if (selectIndex == adapter.items.Count - 1 && this.ViewModel.Orders.RemainingVisibileItemsCount != 0)
            {
                adapter.FetchList(this.ViewModel.Parameters.CodInc);
                return;
            }

            this.SetNavigationProperty();

            this.ViewModel.GoToOrder(order);
        }

        private void SetToolbar()
        {
            this.titleToolbar.Text = GetString(Resource.String.program_and_orders);
            this.titleToolbar.TextSize = 18;
        }

        private void RefreshList()
        {
            RunOnUiThread(() =>
            {
                var adapterOrders = this.listOrder.Adapter as OrdersAdapter;
                adapterOrders.NotifyDataSetChanged();
            });
        }

        private void SetVisibility()
        {
            RunOnUiThread(() =>
            {
                // The empty-list layout shows only when MaxLoadableItemsCount is 0.
                if (this.ViewModel.Orders.MaxLoadableItemsCount == 0)
                {
                    showView(layListEmpty);
                }
                else
                {
                    hideView(layListEmpty);
                }
            });
        }

        protected override void OnResume()
        {
            base.OnResume();

            // When the view model asks to go back home, this screen closes without loading.
            if (this.ViewModel.BackHome)
            {
                this.ViewModel.CloseViewModel();
                return;
            }

            //SaveOrderDone indica se il salvataggio ordine è andato a buon fine
            if (_initView || this.ViewModel.SaveOrderDone)
            {
                // Passes false on the first display and true when returning after a save.
                this.ViewModel.LoadOrder(!_initView);
            }
        }

        protected override void OnPause()
        {
            // Any return after a pause counts as a revisit, so UIUpdate refreshes the existing
            // adapter.
            _initView = false;
            base.OnPause();
        }

        /// <summary>
        /// Any exception is reported through Analytics.Track and then the screen closes.
        /// </summary>
        public override void UIUpdate()
        {
            RunOnUiThread(() =>
            {
                try
                {
                    if (_initView)
                    {
                        SetAdapter();
                    }
                    else
                    {
                        var adapterOrders = this.listOrder.Adapter as OrdersAdapter;
                        adapterOrders.RefreshLoadedList(false);
                    }

                    SetVisibility();
                    RefreshList();
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace);
                    this.ViewModel.CloseViewModel();
                }
            });
        }
    }
}
