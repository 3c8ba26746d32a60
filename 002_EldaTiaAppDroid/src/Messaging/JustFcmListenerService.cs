/*
 * Receives Firebase Cloud Messaging events. It stores refreshed device tokens on AppManager state
 * and turns data messages that carry a JSON "message" entry into a system notification.
 * OnMessageReceived deserializes the payload, SendNotification fills the notificationBuilder field
 * and picks a tap target, and buildAndShowNotification posts the result either directly or from a
 * bitmap task callback. Notifications appear only once the "IsNotFirstInstallation" preference is
 * true.
 */
using System;
using System.Threading.Tasks;
using EldaTia.App.Core;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Droid.Activities;
using EldaTia.App.Droid.Src.Images;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Firebase.Messaging;
using Java.Lang;
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Object = Java.Lang.Object;
using Task = System.Threading.Tasks.Task;
using EldaTia.App.Core.DataModels;
using AndroidX.Preference;
using AndroidX.Core.App;
using AnalyticsTrack.SDK.Enums;

namespace EldaTia.App.Droid.Src.Messaging
{
    /// <summary>
    /// The service is exported so the platform can deliver Firebase instance-ID and messaging
    /// intents to it.
    /// </summary>
    [Service(Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT", "com.google.firebase.MESSAGING_EVENT" })]
    public class JustFcmListenerService : FirebaseMessagingService
    {
        private const string TAG = "JustInstanceIDListenerService";
        // Kept as a field because bitmap callbacks finish and post the notification after
        // SendNotification has returned; each incoming message replaces it.
        private NotificationCompat.Builder notificationBuilder;

        // Intent extra keys that carry the notification's action and action type to MainJust.
        public static string JUST_NOTIFICATION_ACTION = "JUST_NOTIFICATION_ACTION";
        public static string JUST_NOTIFICATION_ACTION_TYPE = "JUST_NOTIFICATION_ACTION_TYPE";
        // The same channel ID is used by the builder and by the channel created on Android 8.0 and
        // later, and the two must match.
        public const string CHANNEL = "JustChannelNotifications";

        // Firebase calls this when the registration token is issued or rotated; the token is
        // logged and then stored.
        public override void OnNewToken(string p0)
        {
            Log.Debug(TAG, $"Refreshed token: {p0}");
            SendRegistrationToServer(p0);
        }

        // The lock belongs to each instance, so it orders the token writes only among calls on the
        // same service object.
        private readonly object locker = new object();

        private void SendRegistrationToServer(string token)
        {
            try
            {

                // Both properties are set together under the lock. Any exception is reported to
                // analytics and does not reach Firebase.
                lock (locker)
                {
                    AppManager.Instance.JustUserPreferences.DeviceTokenID = token;
                    AppManager.Instance.SyncPropertiesJust.DeviceIDServer = token;
                }

            }
            catch (System.Exception e)
            {
                Analytics.Track("Failed to get a registration token:" + e.Message, GetType().Name + " Funzione JustFcmListenerService <- class RegistrationIntentService : JustFcmListenerService", e.StackTrace, AnalyticsLevels.ERROR);
            }
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug("JUST_NOTIFICATION", "OnMessageReceived");
           
            // Only data messages with a "message" key are handled; all others are ignored.
            if (message.Data != null && message.Data.Count > 0 && message.Data.ContainsKey("message"))
            {

                try
                {
                    // The value must be JSON for AndroidNotificationPayload. Malformed JSON, or
                    // any exception while building the notification, is only logged, and nothing
                    // is shown.
                    var obj = JsonConvert.DeserializeObject<AndroidNotificationPayload>(message.Data["message"]);

                    SendNotification(obj);
                }
                catch (System.Exception e)
                {
                    Log.Debug("JUST_NOTIFICATION-OnMessageReceived",e.Message);  
                }
            }
        }

        void SendNotification(AndroidNotificationPayload message)
        {
            //se è la prima installazione ,ed è registrato un servizio di notifica 
            var result = PreferenceManager.GetDefaultSharedPreferences(this).GetBoolean("IsNotFirstInstallation", false);

            // Until this preference is true, messages are dropped without a notification.
            if (result == true)
            {
                Intent notIntent = null;
                PendingIntent notPendingIntent = null;
                // When the action and its type are both set, a tap opens MainJust with them as
                // extras; otherwise a tap opens the notification list.
                if (message.Action != null && message.Action.Action != null && message.Action.ActionType != null)
                {
                    var intent = new Intent(this, typeof(MainJust));

                    intent.PutExtra(JUST_NOTIFICATION_ACTION, message.Action.Action);
                    intent.PutExtra(JUST_NOTIFICATION_ACTION_TYPE, message.Action.ActionType);
                    intent.AddFlags(ActivityFlags.SingleTop);

                    // Android 12 (API 31) and later require an explicit mutability flag on a
                    // PendingIntent, so Mutable is added there. CancelCurrent with request code
                    // 123 replaces any earlier pending intent, so the newest action extras are
                    // delivered.
                    if (Build.VERSION.SdkInt < BuildVersionCodes.S)
                        notPendingIntent = PendingIntent.GetActivity(this, 123, intent, PendingIntentFlags.CancelCurrent);
                    else
                        notPendingIntent = PendingIntent.GetActivity(this, 123, intent, PendingIntentFlags.CancelCurrent | PendingIntentFlags.Mutable);

                }
                else
                {
                    notIntent = new Intent(this, typeof(NotificationListActivity));
                    notIntent.AddFlags(ActivityFlags.ClearTop);

                    // OneShot lets this pending intent fire only once.
                    if (Build.VERSION.SdkInt < BuildVersionCodes.S)
                        notPendingIntent = PendingIntent.GetActivity(this, 0, notIntent, PendingIntentFlags.OneShot);
                    else
                        notPendingIntent = PendingIntent.GetActivity(this, 0, notIntent, PendingIntentFlags.OneShot | PendingIntentFlags.Mutable);

                }


                notificationBuilder = new NotificationCompat.Builder(this, CHANNEL)
                      .SetSmallIcon(Resource.Drawable.ic_stat_ic_justnotification)
                      .SetContentTitle(message.AndroidMessage.Title)
                      .SetAutoCancel(true)
                      .SetContentIntent(notPendingIntent)
                      .SetPriority((int)NotificationPriority.High);




                // With a short body, the collapsed view shows it and the expanded BigTextStyle
                // shows the full Body; otherwise Body is the only text.
                if (!string.IsNullOrEmpty(message.AndroidMessage.ShortBody))
                {
                    notificationBuilder.SetContentText(message.AndroidMessage.ShortBody)
                        .SetStyle(new NotificationCompat.BigTextStyle().BigText(message.AndroidMessage.Body));
                }
                else
                    notificationBuilder.SetContentText(message.AndroidMessage.Body);


                if (!string.IsNullOrEmpty(message.AndroidMessage.Subtitle))
                {
                    notificationBuilder.SetSubText(message.AndroidMessage.Subtitle);
                }

                //non ci sono payload quindi mostra solo notifica senza immagine e senza icona
                if (string.IsNullOrEmpty(message.Image) && string.IsNullOrEmpty(message.Icon))
                    buildAndShowNotification();

                // Exactly one path posts the notification. With no image and no icon it is posted
                // at once, with only an image the image callback posts it, and with an icon the
                // icon callback posts it.
                if (!string.IsNullOrEmpty(message.Image))
                {
                    BitmapAsyncTask bitmapAsyncTask = new BitmapAsyncTask(this);
                    bitmapAsyncTask.OnBitmapRetrieved += (obj) =>
                    {
                        if (obj != null)
                            notificationBuilder.SetStyle(new NotificationCompat.BigPictureStyle().BigPicture(obj));

                        if (string.IsNullOrEmpty(message.Icon))
                            buildAndShowNotification();
                    };

                    // AsyncTask runs the lookup off the main thread and invokes the callback from
                    // OnPostExecute on the main thread.
                    bitmapAsyncTask.Execute(message.Image);
                }


                if (!string.IsNullOrEmpty(message.Icon))
                {
                    BitmapAsyncTask bitmapAsyncTask = new BitmapAsyncTask(this);
                    bitmapAsyncTask.OnBitmapRetrieved += (obj) =>
                    {
                        if (obj != null)
                            notificationBuilder.SetLargeIcon(obj);

                        buildAndShowNotification();
                    };

                    bitmapAsyncTask.Execute(message.Icon);
                }
            }


        }


        // Makes sure the channel exists on Android 8.0 (API 26) and later, where a notification
        // must belong to a channel. Creating a channel that already exists with the same ID does
        // not reset the user's settings for it.
        void buildAndShowNotification()
        {
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                NotificationChannel notificationChannel = new NotificationChannel(CHANNEL, "canale notifica", NotificationImportance.High);
                notificationManager.CreateNotificationChannel(notificationChannel);
            }

            Log.Debug("JUST_NOTIFICATION", "--- mostro notifica ---");

            Android.App.Notification notification = notificationBuilder.Build();
            // Because the ID is always 0, each new notification replaces the one currently shown
            // instead of stacking.
            notificationManager.Notify(0, notification);
        }

        // Builds a tap intent for NotificationListActivity that carries a serialized MvvmCross
        // request for view model VM in the "MvxLaunchData" extra.
        PendingIntent GetContentIntent<VM>() where VM : IMvxViewModel
        {
            var request = MvxViewModelRequest<VM>.GetDefaultRequest();

            IMvxNavigationSerializer serializer = Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>();
            string currentActivitySerialized = serializer.Serializer.SerializeObject(request);

            Intent intent = new Intent(Application.Context, typeof(NotificationListActivity));
            intent.AddFlags(ActivityFlags.SingleTop);

            intent.PutExtra("MvxLaunchData", currentActivitySerialized);
            return PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.OneShot);
        }

        // Fetches a bitmap for a URL in the background and passes it to OnBitmapRetrieved; it
        // holds the service context.
        class BitmapAsyncTask : AsyncTask<string, Java.Lang.Void, Bitmap>
        {
            Context context;
            public Action<Bitmap> OnBitmapRetrieved;

            public BitmapAsyncTask(Context context)
            {
                this.context = context;
            }

            protected override Bitmap RunInBackground(params string[] @params)
            {
                try
                {
                    // The result is always null, so the callbacks get null, skip the picture and
                    // the large icon, and still post the text notification.
                    return null; // disabilitato per ora ...idem icon
                }


                catch
                {
                    return null;
                }
            }

            protected override void OnPostExecute(Bitmap result)
            {
                base.OnPostExecute(result);
                OnBitmapRetrieved?.Invoke(result);
            }
        }
    }


}
