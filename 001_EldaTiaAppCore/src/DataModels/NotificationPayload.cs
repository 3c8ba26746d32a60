/*
 * Maps a push notification payload from snake_case JSON keys onto C# properties. The top level
 * carries notification, group and priority ids, an icon and an image, and nests two objects: the
 * Android message with title, subtitle, body and short body, and an action with its type, value
 * and name. All Guid ids and most strings are nullable, so a payload without those keys still
 * deserializes.
 */
using System;
using Newtonsoft.Json;

namespace EldaTia.App.Core.DataModels
{
    public class AndroidNotificationPayload
    {
        [JsonProperty(PropertyName = "notification_id")]
        public Guid? NotificationID { get; set; }

        [JsonProperty(PropertyName = "group_id")]
        public Guid? GroupID { get; set; }

        [JsonProperty(PropertyName = "priority_id")]
        public Guid? PriorityID { get; set; }

        [JsonProperty(PropertyName = "icon")]
        public string? Icon { get; set; }

        [JsonProperty(PropertyName = "image")]
        public string? Image { get; set; }

        [JsonProperty(PropertyName = "android")]
        public PayloadAndroidMessageModel? AndroidMessage { get; set; }


        /// <summary>
        /// The "action" key here holds a nested object, while inside PayloadActionModel the same
        /// key holds a plain string.
        /// </summary>
        [JsonProperty(PropertyName = "action")]

        public PayloadActionModel? Action { get; set; }



    }

    public class PayloadAndroidMessageModel
    {
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "subtitle")]
        public string? Subtitle { get; set; }


        [JsonProperty(PropertyName = "body")]
        public string Body { get; set; }

        /// <summary>
        /// Sent next to body; which text is shown is decided by whoever reads the payload.
        /// </summary>
        [JsonProperty(PropertyName = "short_body")]
        public string? ShortBody { get; set; }

    }

    public class PayloadActionModel
    {
        [JsonProperty(PropertyName = "action_type")]
        public string ActionType { get; set; }

        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "action_name")]
        public string? ActionName { get; set; }

    }
}
