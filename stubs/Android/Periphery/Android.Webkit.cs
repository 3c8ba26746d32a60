// Stands in for Android (Android.Webkit): a web view that records what it is told to load and tells its clients; no page is fetched or run.
using System;
using System.Collections.Generic;

namespace Android.Webkit
{
    public enum CacheModes { Default = -1, NoCache = 2 }

    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1 }

    /// <summary>The settings of one web view, kept as set.</summary>
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        public bool AppCacheEnabled { get; private set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;

        public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;
    }

    /// <summary>Told of pages as they load.</summary>
    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    /// <summary>Told of a page's progress and of its requests to show a view full screen (a video).</summary>
    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient() { }
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
        public virtual void OnShowCustomView(Android.Views.View view, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView() { }

        public interface ICustomViewCallback
        {
            void OnCustomViewHidden();
        }
    }

    public class DownloadEventArgs : EventArgs
    {
        public DownloadEventArgs(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            Url = url; UserAgent = userAgent; ContentDisposition = contentDisposition; Mimetype = mimetype; ContentLength = contentLength;
        }
        public string Url { get; }
        public string UserAgent { get; }
        public string ContentDisposition { get; }
        public string Mimetype { get; }
        public long ContentLength { get; }
    }

    /// <summary>Marks a method of a JavaScript interface object that the page may call.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    /// <summary>
    /// Shows web pages. The stand-in keeps the page address last loaded (with its headers), the scripts run on it
    /// ("javascript:" URLs) and the objects exposed to it; a page load calls the clients' callbacks at once.
    /// </summary>
    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Android.Content.Context context) : base(context) { }
        public WebView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public IDictionary<string, string> Headers { get; private set; } = new Dictionary<string, string>();
        public IList<string> ScriptsRun { get; } = new List<string>();
        public IDictionary<string, Java.Lang.Object> JavascriptInterfaces { get; } = new Dictionary<string, Java.Lang.Object>();
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }

        public event EventHandler<DownloadEventArgs> Download;

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => JavascriptInterfaces[name] = @object;

        public void LoadUrl(string url) => LoadUrl(url, new Dictionary<string, string>());

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            if (url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                ScriptsRun.Add(url.Substring("javascript:".Length));
                return;
            }
            Url = url;
            Headers = additionalHttpHeaders ?? new Dictionary<string, string>();
            WebViewClient?.OnPageStarted(this, url, null);
            WebChromeClient?.OnProgressChanged(this, 100);
            WebViewClient?.OnPageFinished(this, url);
        }

        /// <summary>The page started a download (raised by the device).</summary>
        public void PerformDownload(DownloadEventArgs e) => Download?.Invoke(this, e);
    }
}
