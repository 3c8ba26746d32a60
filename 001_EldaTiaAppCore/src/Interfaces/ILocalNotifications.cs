/*
 * Schedules local notifications and deletes them, one at a time by request code or all together.
 */
using System;

namespace EldaTia.App.Core.Interfaces
{
    public interface ILocalNotifications
    {
        void SendLocalNotification(DateTime start, DateTime end, int requestCode);

        void DeleteNotification(int requestCode);
        void DeleteAllNotification();
    }
}
