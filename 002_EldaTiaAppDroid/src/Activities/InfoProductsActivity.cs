/*
 * Shows product information in the shared wrapper web view. The screen is locked to portrait, and
 * orientation, screen size and keyboard changes are handled in place instead of restarting the
 * activity, which would reload the page.
 */
using _Microsoft.Android.Resource.Designer;
using EldaTia.App.Core.ViewModels;
using Android.App;
using Android.Content.PM;
using Android.OS;
using System;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Label = "InfoProductsActivity", ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.KeyboardHidden,ScreenOrientation = ScreenOrientation.Portrait)]
    public class InfoProductsActivity : JustWrapperWebViewActivity<InfoProductsViewModel>
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The title is set after base.OnCreate, so it replaces the title the base class took
            // from the view model.
            titleToolbar.Text = GetString(Resource.String.infoProducts_title_Toolbar);
        }

    }
}
