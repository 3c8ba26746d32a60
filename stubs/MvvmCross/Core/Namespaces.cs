// Stands in for MvvmCross namespaces that 001 only imports (nothing in them is called); each needs a type to exist.
namespace MvvmCross.Logging
{
    internal static class MvxLoggingNamespace { }
}

namespace MvvmCross.WeakSubscription
{
    internal static class MvxWeakSubscriptionNamespace { }
}

namespace MvvmCross.Plugin.Location
{
    internal static class MvxLocationNamespace { }
}
