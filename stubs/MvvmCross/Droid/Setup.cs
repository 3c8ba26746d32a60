// Stands in for MvvmCross (Android platform): MvxAndroidSetup, the activity presenter and the main-thread dispatcher.
using System.Collections.Concurrent;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>The core setup plus the Android services: the activity presenter and the UI-thread dispatcher.</summary>
    public class MvxAndroidSetup<TApplication> : MvxSetup<TApplication> where TApplication : class, IMvxApplication
    {
        protected override void InitializePlatformServices(IMvxIoCProvider ioc)
        {
            ioc.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxAndroidMainThreadDispatcher());
            ioc.RegisterSingleton<IMvxViewPresenter>(CreateViewPresenter());
            base.InitializePlatformServices(ioc);
        }

        protected virtual IMvxViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter();
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>The device's UI thread (the main looper).</summary>
    public class MvxAndroidMainThreadDispatcher : MvxMainThreadAsyncDispatcher
    {
        public override bool IsOnMainThread => Looper.MainLooper.IsCurrentThread;

        protected override void Post(Action action) => new Handler(Looper.MainLooper).Post(action);
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    /// <summary>
    /// Shows a view model by starting the activity whose MvxActivity&lt;TViewModel&gt; names its type; the intent carries
    /// the navigation's prepared instance (by key) or the serialized request. Closes it by finishing that activity.
    /// Neither waits for the UI thread.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxViewPresenter
    {
        public const string LaunchDataKey = "MvxLaunchData";
        public const string ViewModelInstanceKey = "MvxViewModelInstanceKey";

        private static readonly ConcurrentDictionary<string, IMvxViewModel> PendingViewModels = new ConcurrentDictionary<string, IMvxViewModel>();
        private readonly Dictionary<Type, Type> _activityTypes = new Dictionary<Type, Type>();

        public Task<bool> Show(MvxViewModelRequest request)
        {
            var intent = new Intent(Application.Context, ActivityTypeFor(request.ViewModelType));
            if (request is MvxViewModelInstanceRequest instanceRequest)
            {
                var key = Guid.NewGuid().ToString("N");
                PendingViewModels[key] = instanceRequest.ViewModelInstance;
                intent.PutExtra(ViewModelInstanceKey, key);
            }
            else
                intent.PutExtra(LaunchDataKey, Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>().Serializer.SerializeObject(request));
            Application.Context.StartActivity(intent);
            return Task.FromResult(true);
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            var activity = MvxActivity.Showing(viewModel);
            if (activity == null)
                return Task.FromResult(false);
            activity.RunOnUiThread(activity.Finish);
            return Task.FromResult(true);
        }

        /// <summary>The view model handed over under <paramref name="key"/>, once; null for none.</summary>
        internal static IMvxViewModel TakeViewModel(string key)
            => key != null && PendingViewModels.TryRemove(key, out var viewModel) ? viewModel : null;

        /// <summary>
        /// The activity is found by scanning every loaded assembly for a subclass of
        /// MvxActivity&lt;T&gt; on the first request, and the result is cached; MvvmCross instead
        /// looks the view up in the views container that is filled during setup.
        /// </summary>
        private Type ActivityTypeFor(Type viewModelType)
        {
            lock (_activityTypes)
            {
                if (!_activityTypes.TryGetValue(viewModelType, out var activityType))
                {
                    activityType = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => !a.IsDynamic)
                        .SelectMany(LoadableTypes)
                        .FirstOrDefault(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && ViewModelTypeOf(t) == viewModelType)
                        ?? throw new InvalidOperationException($"No MvxActivity<{viewModelType.Name}> is loaded");
                    _activityTypes[viewModelType] = activityType;
                }
                return activityType;
            }
        }

        private static Type ViewModelTypeOf(Type activityType)
        {
            for (var type = activityType.BaseType; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(MvxActivity<>))
                    return type.GetGenericArguments()[0];
            return null;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
