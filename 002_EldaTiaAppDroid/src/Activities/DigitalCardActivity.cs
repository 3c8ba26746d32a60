/*
 * Shows the digital card page in a web view and adds toolbar items for search and PDF sharing. The
 * page talks back through the JavaScript interface: it can hand over a card as base64 for sharing
 * and can toggle the share item. The menu is inflated by InflateRightButton, and
 * SetVisibleRightButton then looks up its items, hiding share until the page asks for it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using EldaTia.App.Core.ViewModels;
using AndroidX.AppCompat.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace EldaTia.App.Droid.Activities
{
    [Activity(ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class DigitalCardActivity : JustWrapperWebViewActivity<DigitalCardViewModel>
    {
        private IMenuItem itemShare;
        private IMenuItem itemSearch;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetVisibleRightButton();
            // JavaScript bridge callbacks arrive off the UI thread, so UI and share work are
            // posted there; an empty payload is ignored, and a null code becomes an empty string
            // for the file name.
            this.javascriptInterface.OnSharePdf += (codInc, fileBase64) =>
            {
                if (!String.IsNullOrEmpty(fileBase64))
                {
                    byte[] cardFile = this.ViewModel.GetCardFileArray(fileBase64);
                    String fileName = this.ViewModel.GetCardFileName(codInc ?? "");
                    this.RunOnUiThread(async () =>
                    {
                        await this.ViewModel.SharePdf(cardFile, fileName);
                    });
                }
            };

            this.javascriptInterface.OnShowShareButton += (showBtn) =>
            {
                this.RunOnUiThread(() =>
                {
                    this.itemShare?.SetVisible(showBtn);
                });
            };
            webView.RequestFocus();
        }

        /// <summary>
        /// Search visibility follows the view model, while share stays hidden until the page
        /// enables it.
        /// </summary>
        void SetVisibleRightButton()
        {
            this.itemShare = toolbar.Menu.FindItem(Resource.Id.action_share);
            this.itemShare?.SetVisible(false);

            this.itemSearch = toolbar.Menu.FindItem(Resource.Id.action_search);
            this.itemSearch?.SetVisible(ViewModel.ShowSearchButton);
        }

        protected override void InflateRightButton()
        {
            base.InflateRightButton();
            toolbar.InflateMenu(Resource.Menu.menu_card);
            // Both items load a view-model string into the web view, which leaves the search or
            // share action to the page.
            toolbar.MenuItemClick += (sender, e) =>
            {
                int itemId = e.Item.ItemId;
                if (itemId == Resource.Id.action_search)
                {
                    webView.LoadUrl(this.ViewModel.AppSearchString);
                }
                else if (itemId == Resource.Id.action_share)
                {
                    webView.LoadUrl(this.ViewModel.AppShareString);
                }
            };
        }
    }
}
