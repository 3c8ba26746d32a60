/*
 * Holds a single integer count of user notifications, with no behavior.
 */
namespace EldaTia.App.Core.DataModels
{
    public class UserNotificationCountModel
    {
        public int count { get; set; }
    }
}
