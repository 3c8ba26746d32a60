using EldaTia.App.Core.Interfaces;
using MvvmCross;

namespace EldaTia.App.Core
{
    /// <summary>
    /// Single access point to the app services; every property resolves the service registered in
    /// the IoC container, so whatever App/Setup registered is what callers get.
    /// </summary>
    public class AppManager
    {
        private static readonly AppManager _instance = new AppManager();

        public static AppManager Instance { get => _instance; }

        private AppManager() { }

        public IWebApiHelper WebApiHelper { get => Mvx.IoCProvider.Resolve<IWebApiHelper>(); }

        /// <summary>
        /// Setting it registers the given properties as the ones every caller gets from now on.
        /// </summary>
        public IJustSyncProperties SyncPropertiesJust
        {
            get => Mvx.IoCProvider.Resolve<IJustSyncProperties>();
            set => Mvx.IoCProvider.RegisterSingleton<IJustSyncProperties>(value);
        }

        public IJustUserPreferences JustUserPreferences { get => Mvx.IoCProvider.Resolve<IJustUserPreferences>(); }

        public ISyncAllData SyncAllData { get => Mvx.IoCProvider.Resolve<ISyncAllData>(); }

        public IFileService FileHelper { get => Mvx.IoCProvider.Resolve<IFileService>(); }

        public IAppUtilities AppUtilities { get => Mvx.IoCProvider.Resolve<IAppUtilities>(); }
    }
}
