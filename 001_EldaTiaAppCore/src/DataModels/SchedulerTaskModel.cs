/*
 * Describes a scheduled notification: a function name to call, the due date and a numeric id; each
 * property only reads and writes its backing field.
 */
using System;

namespace EldaTia.App.Core.DataModels
{
    public class SchedulerTaskModel
    {
        private string _function;
        private DateTime _dateNotification;
        private int _notificationID;

        public string FunctionToCall
        {
            get => _function;
            set => _function = value;
        }

        public DateTime DateForNotification
        {
            get => _dateNotification;
            set => _dateNotification = value;
        }

        public int NotificationID { get => _notificationID; set => _notificationID = value; }
    }
}
