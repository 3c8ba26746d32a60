/*
 * Loads the user's notifications from the web API and lets the screen mark them read, delete them
 * or run their actions. Each server call runs on a newly started task. The view learns of changes
 * through two events: OnNotificationsChanged is raised on the main thread after a reload, and
 * OnNotificationRead is raised with the id and list index after a successful read. Refresh
 * triggers a reload, and a deletion reloads the whole list rather than removing one entry.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Repositories;
using EldaTia.App.Core.Utilities;
using MvvmCross.Base;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EldaTia.App.Core.ViewModels
{
    public class NotificationListViewModel : JustViewModelBase
    {
        public Action OnNotificationsChanged;
        public Action<Guid, int> OnNotificationRead;

        private IDB db;

        /// <summary>
        /// Replaced as a whole by each reload, so an index handed out earlier may no longer point
        /// at the same entry.
        /// </summary>
        public List<UserNotificationModel> notificationsList = new List<UserNotificationModel>();

        public NotificationListViewModel()
        {
        }

        public override void Activate()
        {
            base.Activate();

            // The database context is taken on activation, not in the constructor.
            db = ApplicationDataContext.CtxV2Extender;
        }


        public override void Refresh()
        {
            base.Refresh();
            
            reloadNotificationList();
        }


        private void reloadNotificationList()
        {
            new Task(async () =>
            {
                notificationsList = await AppManager.Instance.WebApiHelper.GetUserNotifications();

                InvokeOnMainThread(() =>
                {
                    OnNotificationsChanged?.Invoke();
                });
            }).Start();
        }


        /// <summary>
        /// The local entry changes only after the server confirms the new state; a false response
        /// leaves the list untouched. Pass isToRefresh as false to update the entry without
        /// notifying the view. OnNotificationRead is raised from the background task and is not
        /// marshalled to the main thread.
        /// </summary>
        public void setNotificationStateRead(Guid notificationId, bool isToRefresh = true)
        {
            new Task(async () =>
            {
                if (await AppManager.Instance.WebApiHelper.SetUserNotificationState(notificationId, true))
                {
                    // FindIndex returns -1 if the list was reloaded without this id, in which
                    // case there is no local entry to update.
                    int notificationIndex = notificationsList.FindIndex(notification => notification.Id == notificationId);
                    if (notificationIndex < 0)
                        return;

                    notificationsList[notificationIndex].AlreadyRead = true;

                    if (isToRefresh)
                        OnNotificationRead?.Invoke(notificationId, notificationIndex);
                }
                
            }).Start();
        }


        public void deleteNotification(Guid notificationId)
        {
            new Task(async () =>
            {
                if (await AppManager.Instance.WebApiHelper.DeleteUserNotifications(notificationId))
                {
                    // The confirmation alert is raised before the reload starts, and the reload
                    // then runs on its own task.
                    OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Info,
                                          AppResources.NotificationListViewModel_NotificaEliminata,
                                          LanguageKeys.MessageType.Info);
                                        

                    reloadNotificationList();
                }
            }).Start();
        }

        public void handleNotificationActionPressed(UserNotificationModel.UserNotificationAction action, Guid notificationId)
        {
            NotificationUtils notificationUtils = new NotificationUtils();

            // The first callback forwards three values to OnDefaultMessage and fills its remaining
            // three arguments with null; the second forwards a URL to OpenWebView.
            notificationUtils.HandleNotificationAction(action.ActionType, action.Action, 
            (arg1, arg2, arg3) =>
            {
                OnDefaultMessage?.Invoke(arg1, arg2, arg3, null, null, null);
            },
            (url) =>
            {
                OpenWebView?.Invoke(url);   
            });
        }

        protected override void Cleanup()
        {
            base.Cleanup();

            var fileApiStorage = MvvmCross.Mvx.IoCProvider?.Resolve<IFileApiStoreService>();
            fileApiStorage?.Clear();
        }
    }
}
