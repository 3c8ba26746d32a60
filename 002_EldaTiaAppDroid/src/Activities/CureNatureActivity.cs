/*
 * Shows cure-nature web content through the shared wrapper, without recreating the activity on the
 * listed configuration changes.
 */
using Android.App;
using Android.Content.PM;

namespace EldaTia.App.Droid.Activities
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class CureNatureActivity : JustWrapperWebViewActivity<Core.ViewModels.CureNatureViewModel>
    {
    }
}
