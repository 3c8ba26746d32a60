/*
 * Entry activity of the app: it uses the splash theme, stays out of the back stack and leaves
 * startup to MvvmCross's MvxStartActivity.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross.Platforms.Android.Views;

namespace EldaTia.App.Droid.Activities
{
    [Activity(Theme = "@style/MyTheme.Splash", NoHistory = true, MainLauncher = true, Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : MvxStartActivity
    {
        public SplashActivity() : base(0)
        {
        }
    }
}
