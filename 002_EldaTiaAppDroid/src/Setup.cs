using EldaTia.App.Core.Interfaces;
using EldaTia.App.Droid.Src.Config;
using EldaTia.App.Droid.Src.Connectivity;
using EldaTia.App.Droid.Src.Service;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Core;

namespace EldaTia.App.Droid
{
    /// <summary>
    /// MvvmCross setup of the Android app: the core App registers the shared services, this
    /// registers the ones that live on the platform.
    /// </summary>
    public class Setup : MvxAndroidSetup<EldaTia.App.Core.App>
    {
        protected override void InitializePlatformServices(IMvxIoCProvider ioc)
        {
            base.InitializePlatformServices(ioc);

            ioc.LazyConstructAndRegisterSingleton<IJustUserPreferences, JustUserPreferences>();
            ioc.LazyConstructAndRegisterSingleton<INetworkManager, NetworkManager>();
            ioc.LazyConstructAndRegisterSingleton<ILocalizationService, LocalizationService>();
            ioc.LazyConstructAndRegisterSingleton<IGpsServiceChecker, GpsServiceChecker>();
            ioc.LazyConstructAndRegisterSingleton<ILocalNotifications, LocalNotifications>();
            ioc.LazyConstructAndRegisterSingleton<IWebApiConfigurations, WebApiConfigurations>();
        }
    }
}
