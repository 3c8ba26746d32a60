using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;

namespace EldaTia.App.Droid.Src.Utilities
{
    /// <summary>
    /// Hands a phone number or address to the phone's own apps: dialer, WhatsApp, messages and
    /// mail. The user completes the action there.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The number to call or write to: the mobile, or the landline when the mobile is null or
        /// empty.
        /// </summary>
        public static string preferredNumber(string mobile, string landline)
        {
            return string.IsNullOrEmpty(mobile) ? landline : mobile;
        }

        /// <summary>
        /// Opens the dialer with the number filled in; the call starts only when the user confirms,
        /// so no call permission is needed.
        /// </summary>
        public static void startPhoneCall(Activity activity, string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return;

            var intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + phoneNumber.Trim()));
            activity.StartActivity(intent);
        }

        /// <summary>
        /// Opens a WhatsApp chat with the number. The link wants digits only, so "+39 333 123 4567"
        /// becomes 393331234567. Without an app for the link nothing opens.
        /// </summary>
        public static void tryStartWhatsAppChat(Activity activity, string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return;

            var digits = new string(phoneNumber.Where(char.IsDigit).ToArray());
            try
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://api.whatsapp.com/send?phone=" + digits));
                activity.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Log.Debug(nameof(Utilities), "WhatsApp chat not started: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the messages app with the number as recipient and an empty text.
        /// </summary>
        public static void sendSMS(Activity activity, string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
                return;

            var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("smsto:" + phoneNumber.Trim()));
            activity.StartActivity(intent);
        }

        /// <summary>
        /// Opens the mail app with the address as recipient.
        /// </summary>
        public static void sendEmail(Activity activity, string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return;

            var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + email.Trim()));
            activity.StartActivity(intent);
        }
    }
}
