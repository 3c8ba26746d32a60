using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace EldaTia.App.Droid.Src.WebClient
{
    /// <summary>
    /// Chrome client that lets a page play its videos full screen: the video's view takes the
    /// place of the web view inside the screen's frame until the page or the user leaves full
    /// screen.
    /// </summary>
    public class VideoEnabledWebChromeClient : WebChromeClient
    {
        private FrameLayout videoContainer;
        private WebView webView;
        private View customView;
        private ICustomViewCallback customViewCallback;

        public VideoEnabledWebChromeClient(FrameLayout videoContainer, WebView webView)
        {
            this.videoContainer = videoContainer;
            this.webView = webView;
        }

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            // A second full-screen request while one is showing is refused, as the page expects
            // to leave full screen first.
            if (customView != null)
            {
                callback.OnCustomViewHidden();
                return;
            }

            customView = view;
            customViewCallback = callback;
            webView.Visibility = ViewStates.Gone;
            videoContainer.AddView(view, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public override void OnHideCustomView()
        {
            if (customView == null)
                return;

            videoContainer.RemoveView(customView);
            customView = null;
            webView.Visibility = ViewStates.Visible;
            customViewCallback?.OnCustomViewHidden();
            customViewCallback = null;
        }
    }
}
