/*
 * Maps one user notification received as JSON with snake_case names onto C# properties, including
 * a nested list of actions, each of which can be flagged as the main one.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EldaTia.App.Core.DataModels
{
    public class UserNotificationModel
    {
        /// <summary>
        /// A missing notification_id key leaves Guid.Empty.
        /// </summary>
        [JsonProperty("notification_id")]
        public Guid Id { get; set; }

        [JsonProperty("notification_icon")]
        public string NotificationIcon { get; set; }

        [JsonProperty("notification_date")]
        public DateTime NotificationDate { get; set; }

        [JsonProperty("notification_group")]
        public string NotificationGroup { get; set; }

        [JsonProperty("notification_priority")]
        public string NotificationPriority { get; set; }

        /// <summary>
        /// A missing already_read key leaves the flag false.
        /// </summary>
        [JsonProperty("already_read")]
        public bool AlreadyRead { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("short_text")]
        public string ShortText { get; set; }

        [JsonProperty("body")]
        public string Body { get; set; }

        [JsonProperty("notification_image_preview")]
        public string NotificationImagePreview { get; set; }

        [JsonProperty("notification_image")]
        public string NotificationImage { get; set; }

        [JsonProperty("notification_type")]
        public string NotificationType { get; set; }

        /// <summary>
        /// Initialized empty so a notification whose JSON has no actions key still yields an empty
        /// list instead of null.
        /// </summary>
        [JsonProperty("actions")]
        public List<UserNotificationAction> NotificationActions { get; set; } = new List<UserNotificationAction>();

        /// <summary>
        /// One action offered by a notification, each property read from the snake_case key named
        /// on its attribute.
        /// </summary>
        public class UserNotificationAction
        {
            [JsonProperty("action_id")]
            public Guid ActionId { get; set; }

            [JsonProperty("main_action")]
            public bool IsMainAction { get; set; }

            [JsonProperty("action")]
            public string Action { get; set; }

            [JsonProperty("action_name")]
            public string ActionName { get; set; }

            [JsonProperty("action_type")]
            public string ActionType { get; set; }
        }
    }
}
