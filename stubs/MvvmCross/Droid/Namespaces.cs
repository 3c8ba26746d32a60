// Stands in for MvvmCross (Android platform) namespaces that 002 only imports (nothing in them is called); each needs a type to exist.
namespace MvvmCross.Platforms.Android
{
    internal static class MvxAndroidNamespace { }
}

namespace MvvmCross.Platforms.Android.Binding
{
    internal static class MvxAndroidBindingNamespace { }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    internal static class MvxAndroidBindingContextNamespace { }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    internal static class MvxFragmentsNamespace { }
}

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    internal static class MvxPresenterAttributesNamespace { }
}

namespace MvvmCross.DroidX.RecyclerView
{
    internal static class MvxRecyclerViewNamespace { }
}
