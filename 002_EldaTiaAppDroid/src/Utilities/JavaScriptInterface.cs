using System;
using System.Globalization;
using Android.Content;
using Android.Webkit;
using EldaTia.App.Core.Config;
using Java.Interop;

namespace EldaTia.App.Droid.Src.Utilities
{
    /// <summary>
    /// Bridge object that web pages reach as "AppHandler". The page reads AppData and calls the
    /// exported methods, each of which raises the matching event. Android runs these calls on the
    /// JavaScript bridge thread, not on the UI thread, so handlers that touch views must marshal
    /// themselves.
    /// </summary>
    public class JavaScriptInterface : Java.Lang.Object
    {
        private Context context;
        private WebView webView;

        public event Action OnWebViewClose;
        public event Action<bool> OnOrderWebViewClose;
        public event Action OnStartLoader;
        public event Action OnStopLoader;
        public event Action<string, LanguageKeys.MessageType> OnShowMessage;
        public event Action<string> OnProductsRetrieved;
        public event Action<string> OnWeekNameRetreived;
        public event Action OnGoToHome;
        public event Action<float> OnTotalOrderRetrieved;
        public event Action<string> OnEditAppointment;
        public event Action<string> OnCallInc;
        public event Action<string, string, string> OnOpenOrderInc;
        public event Action<string, string> OnSharePdf;
        public event Action<bool> OnShowShareButton;
        public event Action OnDeleteOrder;

        /// <summary>
        /// JSON the page reads at start-up; it must be set before the page is loaded.
        /// </summary>
        public string AppData { get; set; } = string.Empty;

        public JavaScriptInterface(Context context, WebView webView)
        {
            this.context = context;
            this.webView = webView;
        }

        [JavascriptInterface]
        [Export("getAppData")]
        public string GetAppData()
        {
            return AppData;
        }

        [JavascriptInterface]
        [Export("closeWebView")]
        public void CloseWebView()
        {
            OnWebViewClose?.Invoke();
        }

        /// <summary>
        /// The order page closes telling whether it saved the order.
        /// </summary>
        [JavascriptInterface]
        [Export("closeOrderWebView")]
        public void CloseOrderWebView(bool orderSaved)
        {
            OnOrderWebViewClose?.Invoke(orderSaved);
        }

        [JavascriptInterface]
        [Export("startLoader")]
        public void StartLoader()
        {
            OnStartLoader?.Invoke();
        }

        [JavascriptInterface]
        [Export("stopLoader")]
        public void StopLoader()
        {
            OnStopLoader?.Invoke();
        }

        /// <summary>
        /// The page names the message type as text ("Error", "Success", "Info", "Warning"), in any
        /// case; an unknown name shows as Info.
        /// </summary>
        [JavascriptInterface]
        [Export("showMessage")]
        public void ShowMessage(string message, string messageType)
        {
            if (!Enum.TryParse(messageType, true, out LanguageKeys.MessageType type))
                type = LanguageKeys.MessageType.Info;
            OnShowMessage?.Invoke(message, type);
        }

        [JavascriptInterface]
        [Export("productsRetrieved")]
        public void ProductsRetrieved(string json)
        {
            OnProductsRetrieved?.Invoke(json);
        }

        [JavascriptInterface]
        [Export("weekNameRetrieved")]
        public void WeekNameRetrieved(string weekName)
        {
            OnWeekNameRetreived?.Invoke(weekName);
        }

        [JavascriptInterface]
        [Export("goToHome")]
        public void GoToHome()
        {
            OnGoToHome?.Invoke();
        }

        /// <summary>
        /// The total comes as text with a dot for decimals, e.g. "127.50".
        /// </summary>
        [JavascriptInterface]
        [Export("totalOrderRetrieved")]
        public void TotalOrderRetrieved(string total)
        {
            if (float.TryParse(total, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                OnTotalOrderRetrieved?.Invoke(value);
        }

        [JavascriptInterface]
        [Export("editAppointment")]
        public void EditAppointment(string appointmentId)
        {
            OnEditAppointment?.Invoke(appointmentId);
        }

        [JavascriptInterface]
        [Export("callInc")]
        public void CallInc(string phoneNumber)
        {
            OnCallInc?.Invoke(phoneNumber);
        }

        [JavascriptInterface]
        [Export("openOrderInc")]
        public void OpenOrderInc(string codAzi, string codInc, string codWeek)
        {
            OnOpenOrderInc?.Invoke(codAzi, codInc, codWeek);
        }

        /// <summary>
        /// The PDF comes base64-encoded.
        /// </summary>
        [JavascriptInterface]
        [Export("sharePdf")]
        public void SharePdf(string codInc, string fileBase64)
        {
            OnSharePdf?.Invoke(codInc, fileBase64);
        }

        [JavascriptInterface]
        [Export("showShareButton")]
        public void ShowShareButton(bool show)
        {
            OnShowShareButton?.Invoke(show);
        }

        [JavascriptInterface]
        [Export("deleteOrder")]
        public void DeleteOrder()
        {
            OnDeleteOrder?.Invoke();
        }
    }
}
