/*
 * Shows the tutorial through the shared web-view wrapper activity bound to TutorialViewModel,
 * adding only its own toolbar title.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using EldaTia.App.Core.ViewModels;


namespace EldaTia.App.Droid.Activities
{
    /// <summary>
    /// The declared configuration changes are handled by the activity itself, so Android does not
    /// recreate it on screen-size, orientation or keyboard changes.
    /// </summary>
    [Activity(ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class TutorialActivity : JustWrapperWebViewActivity<TutorialViewModel>
    {
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            titleToolbar.Text = GetString(Resource.String.main_tutorial);
        }
    }
}
