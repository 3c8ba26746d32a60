/*
 * Lists notifications in a RecyclerView whose adapter is built around the view model. A looping
 * Lottie animation plays until the view model raises OnNotificationsChanged. That event stops and
 * hides the animation and hands notificationsList to the adapter. Requests to open a web view are
 * routed to TryOpenWebView, and a read notification redraws only its own row.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using EldaTia.App.Core.ViewModels;
using Com.Airbnb.Lottie;
using System;
using static EldaTia.App.Core.ViewModels.NotificationListViewModel;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = nameof(NotificationListActivity), ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotificationListActivity : BasePageActivity<NotificationListViewModel>
    {
        private RecyclerView notificationRecyclerView;
        private LottieAnimationView loadingAnimation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.titleToolbar.Text = GetString(Resource.String.notification_list_title);
            this.LayoutInflater.Inflate(Resource.Layout.notification_list_layout, this.frameLayout);

            var itemAnimator = new DefaultItemAnimator();
            var adapter = new NotificationRecyclerViewAdapter(this.ViewModel);

            notificationRecyclerView = FindViewById<RecyclerView>(Resource.Id.notification_recyclerview_element_list);

            this.loadingAnimation = FindViewById<LottieAnimationView>(Resource.Id.loader_splash);
            this.loadingAnimation.SetAnimation("loading.json");
            // A repeat count of -1 makes Lottie loop the animation until PauseAnimation is called.
            this.loadingAnimation.RepeatCount = -1;
            loadingAnimation.PlayAnimation();

            ((SimpleItemAnimator)this.notificationRecyclerView.GetItemAnimator()).SupportsChangeAnimations = false;
            this.notificationRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            this.notificationRecyclerView.SetAdapter(adapter);
            // Tells the RecyclerView that item changes do not change its own size, so adapter
            // updates need not re-measure it.
            this.notificationRecyclerView.HasFixedSize = true;

            this.ViewModel.OnNotificationsChanged += () =>
            {
                this.loadingAnimation.PauseAnimation();
                this.hideView(this.loadingAnimation);
                adapter.setNotificationList(this.ViewModel.notificationsList);
            };

            this.ViewModel.OpenWebView += TryOpenWebView;

            // position is the adapter position of the notification that was read, so only that
            // row is redrawn.
            this.ViewModel.OnNotificationRead += (Guid notificationId, int position) =>
            {
                adapter.NotifyItemChanged(position);
            };
        }
    }
}
