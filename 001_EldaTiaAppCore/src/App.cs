/*
 * Sets up the app's core in the MvvmCross IoC container at startup. Initialize registers each core
 * service as a lazily built singleton. It then registers one data store type per model, so each
 * resolve gets a new store. Last, it names MainViewModel as the first view model.
 * AppResourcesTextProvider is one of those singletons; it turns a view model's text key into a
 * resource string and falls back to the key itself.
 */
using EldaTia.App.Core.Geolocation;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Permission;
using EldaTia.App.Core.Services;
using EldaTia.App.Core.Sync;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.ViewModels;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.ViewModels;

namespace EldaTia.App.Core
{
    /// <summary>
    /// Registers the core services with their implementations and starts on the home page
    /// (MainViewModel); the platform services (preferences, network, notifications, GPS check,
    /// server configurations) are registered by the platform Setup.
    /// </summary>
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            var ioc = Mvx.IoCProvider;

            // Each lazy singleton is built on its first resolve and then shared. For example, the
            // WebApiHelper that AppManager hands out is one instance, so its Init and its events
            // are seen by every caller.
            ioc.LazyConstructAndRegisterSingleton<IWebApiHelper, WebApiHelper>();
            ioc.LazyConstructAndRegisterSingleton<IJustSyncProperties, SyncProperties>();
            ioc.LazyConstructAndRegisterSingleton<ISyncAllData, SyncAllData>();
            ioc.LazyConstructAndRegisterSingleton<IAppUtilities, AppUtilities>();
            ioc.LazyConstructAndRegisterSingleton<IModelsUtilities, ModelsUtilities>();
            ioc.LazyConstructAndRegisterSingleton<IFileService, FileService>();
            ioc.LazyConstructAndRegisterSingleton<IFileApiStoreService, FileSystemApiStoreService>();
            ioc.LazyConstructAndRegisterSingleton<IDeviceInformationService, DeviceInformationService>();
            ioc.LazyConstructAndRegisterSingleton<ILocationService, LocationService>();
            ioc.LazyConstructAndRegisterSingleton<IPermissionService, PermissionService>();
            ioc.LazyConstructAndRegisterSingleton<IMvxTextProvider, AppResourcesTextProvider>();

            // RegisterType builds a new store on every resolve, so state held in a store is not
            // shared between callers that resolve it separately.
            ioc.RegisterType<IDataStore<ClientItem>, DataStoreCustomerProduct>();
            ioc.RegisterType<IDataStore<Individuazioni>, DataStoreIndividuazioni>();
            ioc.RegisterType<IDataStore<IndividuazioniAssign>, DataStoreIndividuazioniDistance>();
            ioc.RegisterType<IDataStore<IndividuazioniNotes>, DataStoreIndividuazioniNotes>();
            ioc.RegisterType<IDataStore<Meeting>, DataStoreMeeting>();
            ioc.RegisterType<IDataStore<MieiDocumenti>, DataStoreMieiDocumenti>();
            ioc.RegisterType<IDataStore<Order>, DataStoreOrder>();
            ioc.RegisterType<IDataStore<Survey>, DataStoreSurvey>();

            // MainViewModel becomes the first view model shown when the platform starts the app.
            RegisterAppStart<MainViewModel>();
        }
    }

    /// <summary>
    /// Texts of the view models (TextSource): the AppResources entry "{typeKey}.{name}".
    /// </summary>
    public class AppResourcesTextProvider : IMvxTextProvider
    {
        /// <summary>
        /// namespaceKey is ignored. A missing resource returns the key itself: typeKey
        /// "LoginViewModel" and name "Title" with no entry give the text "LoginViewModel.Title", so
        /// the gap shows on screen instead of as null.
        /// </summary>
        public string GetText(string namespaceKey, string typeKey, string name)
            => AppResources.ResourceManager.GetString($"{typeKey}.{name}") ?? $"{typeKey}.{name}";
    }
}
