// Stands in for Android/Java namespaces that 002 only imports (using / using static) without calling into them: one plain type each so the imports resolve.
namespace Android.Locations
{
    /// <summary>The device has no location provider; positions come through Microsoft.Maui (stubs/Maui).</summary>
    public partial class LocationManager : Java.Lang.Object { }
}

namespace Android.Telephony
{
    public partial class TelephonyManager : Java.Lang.Object { }
}

namespace Android.Views.Animations
{
    public partial class AnimationUtils : Java.Lang.Object { }
}

namespace Android.Icu.Text
{
    public partial class CaseMap : Java.Lang.Object { }
}

namespace Java.Util.Zip
{
    public partial class ZipFile : Java.Lang.Object { }
}

namespace Java.Util.Jar
{
    public partial class Attributes : Java.Lang.Object { }
}

namespace AndroidX.Core.Content.PM
{
    public static partial class PackageInfoCompat
    {
        public static long GetLongVersionCode(Android.Content.PM.PackageInfo info) => info.LongVersionCode;
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public partial class BottomNavigationView : global::Android.Widget.FrameLayout
    {
        public BottomNavigationView(global::Android.Content.Context context) : base(context) { }
        public BottomNavigationView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
