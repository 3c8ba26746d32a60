/*
 * Drives a RecyclerView of notifications. The list is replaced through setNotificationList, and
 * reads, deletions and action presses are all passed to NotificationListViewModel. The adapter
 * keeps, by id, which notifications are open. A tap toggles that state, asks the view model to
 * mark an unread notification read, and redraws the row. OnBindViewHolder shows the body and one
 * button per action only for open notifications, and marks unread ones with the icon and a bold
 * title.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.ViewModels;

namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// The user's notifications: unread ones are marked and bold. Tapping a notification opens
    /// its full text and its action buttons, and marks it read; the bin deletes it.
    /// </summary>
    public class NotificationRecyclerViewAdapter : RecyclerView.Adapter
    {
        private NotificationListViewModel viewModel;
        private List<UserNotificationModel> notifications = new List<UserNotificationModel>();
        /// <summary>
        /// Notifications shown opened; kept by id so it survives a reload of the list.
        /// </summary>
        private HashSet<Guid> opened = new HashSet<Guid>();

        public NotificationRecyclerViewAdapter(NotificationListViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// A null list becomes empty. The open ids are kept, so a notification that is still in the
        /// new list stays open.
        /// </summary>
        public void setNotificationList(List<UserNotificationModel> notificationList)
        {
            notifications = notificationList ?? new List<UserNotificationModel>();
            NotifyDataSetChanged();
        }

        public override int ItemCount => notifications.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_notification, parent, false);
            var holder = new NotificationViewHolder(view);

            // The position is read at tap time from the holder, so a rebound holder acts on the
            // notification it shows now.
            view.Click += (sender, e) =>
            {
                var notification = NotificationAt(holder.AdapterPosition);
                if (notification == null)
                    return;
                // Remove returns false when the id was not in the set, and the id is then added,
                // so a tap opens a closed notification and closes an open one.
                if (!opened.Remove(notification.Id))
                    opened.Add(notification.Id);
                // The view model marks it read once the server agrees, and then asks for this row
                // to be redrawn.
                if (!notification.AlreadyRead)
                    viewModel.setNotificationStateRead(notification.Id);
                // Redraws just this row, so the body and buttons appear or disappear at once.
                NotifyItemChanged(holder.AdapterPosition);
            };
            holder.DeleteButton.Click += (sender, e) =>
            {
                var notification = NotificationAt(holder.AdapterPosition);
                // The adapter only passes the id on and does not change its own list.
                if (notification != null)
                    viewModel.deleteNotification(notification.Id);
            };

            return holder;
        }

        private UserNotificationModel NotificationAt(int position)
        {
            // A stale or missing position, such as -1, gives null, so such taps do nothing.
            return position >= 0 && position < notifications.Count ? notifications[position] : null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var row = (NotificationViewHolder)holder;
            var notification = notifications[position];

            row.TitleText.Text = notification.Title;
            row.DateText.Text = notification.NotificationDate.ToString("dd/MM/yyyy HH:mm");
            row.ShortText.Text = notification.ShortText;
            // Invisible, unlike Gone, keeps the icon's space, so read and unread rows keep the
            // same layout.
            row.UnreadIcon.Visibility = notification.AlreadyRead ? ViewStates.Invisible : ViewStates.Visible;
            // Both branches set a style, so a recycled row never keeps the bold title of an unread
            // one.
            row.TitleText.SetTypeface(null, notification.AlreadyRead ? TypefaceStyle.Normal : TypefaceStyle.Bold);

            var isOpened = opened.Contains(notification.Id);
            row.BodyText.Text = notification.Body;
            row.BodyText.Visibility = isOpened ? ViewStates.Visible : ViewStates.Gone;

            // Rows are reused, so the buttons from the previous binding are removed before new
            // ones are added; without this they would pile up.
            row.ActionsContainer.RemoveAllViews();
            // The actions are shown only for an open notification with at least one action.
            row.ActionsContainer.Visibility = isOpened && notification.NotificationActions.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
            foreach (var action in notification.NotificationActions)
            {
                var actionButton = new Button(row.ItemView.Context) { Text = action.ActionName };
                // Each button's handler captures this binding's action and notification id.
                actionButton.Click += (sender, e) => viewModel.handleNotificationActionPressed(action, notification.Id);
                row.ActionsContainer.AddView(actionButton);
            }
        }

        /// <summary>
        /// Finds the row's views once, when the holder is created.
        /// </summary>
        private class NotificationViewHolder : RecyclerView.ViewHolder
        {
            public ImageView UnreadIcon { get; }
            public TextView TitleText { get; }
            public TextView DateText { get; }
            public TextView ShortText { get; }
            public TextView BodyText { get; }
            public LinearLayout ActionsContainer { get; }
            public ImageView DeleteButton { get; }

            public NotificationViewHolder(View itemView) : base(itemView)
            {
                UnreadIcon = itemView.FindViewById<ImageView>(Resource.Id.notificationUnreadIcon);
                TitleText = itemView.FindViewById<TextView>(Resource.Id.notificationTitleText);
                DateText = itemView.FindViewById<TextView>(Resource.Id.notificationDateText);
                ShortText = itemView.FindViewById<TextView>(Resource.Id.notificationShortText);
                BodyText = itemView.FindViewById<TextView>(Resource.Id.notificationBodyText);
                ActionsContainer = itemView.FindViewById<LinearLayout>(Resource.Id.notificationActionsContainer);
                DeleteButton = itemView.FindViewById<ImageView>(Resource.Id.notificationDeleteButton);
            }
        }
    }
}
