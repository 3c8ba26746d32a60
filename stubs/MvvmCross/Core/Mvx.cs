// Stands in for MvvmCross's IoC container (Mvx.IoCProvider, IMvxIoCProvider) and the core part of its setup.
using System.Reflection;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross
{
    public static class Mvx
    {
        private static IMvxIoCProvider _ioCProvider;

        /// <summary>The app-wide container; created on first use, replaced by <see cref="Core.MvxSetup"/>.</summary>
        public static IMvxIoCProvider IoCProvider
        {
            // Here the getter builds an empty container on first read, so code that runs before
            // setup gets one; in MvvmCross itself the provider stays null until setup creates it.
            get => _ioCProvider ??= new MvxIoCContainer();
            set => _ioCProvider = value;
        }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;

        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type tFrom, Type tTo);

        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }

    /// <summary>
    /// Dictionary of type → factory. Singletons are built once (lazily when registered lazily);
    /// types are built anew on every Resolve by constructor injection.
    /// </summary>
    public class MvxIoCContainer : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly object _lock = new object();

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
                return _resolvers.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryGetResolver(type, out var resolver))
                throw new InvalidOperationException($"MvxIoCContainer: nothing registered for {type.FullName}");
            return resolver();
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            if (TryGetResolver(typeof(T), out var resolver))
            {
                resolved = (T)resolver();
                return true;
            }
            resolved = null;
            return false;
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => RegisterSingleton(typeof(TInterface), theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => RegisterLazy(typeof(TInterface), () => theConstructor());

        public void RegisterSingleton(Type tInterface, object theObject)
            => SetResolver(tInterface, () => theObject);

        public void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(IoCConstruct<TType>());

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterLazy(typeof(TInterface), () => IoCConstruct(typeof(TType)));

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => SetResolver(typeof(TInterface), () => constructor());

        public void RegisterType(Type tFrom, Type tTo)
            => SetResolver(tFrom, () => IoCConstruct(tTo));

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>
        /// Builds <paramref name="type"/> with the public constructor that has the most parameters
        /// the container can supply (a parameter with a default value may be left out).
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .Where(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue))
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException($"MvxIoCContainer: no public constructor of {type.FullName} can be served by the container");

            var arguments = constructor.GetParameters()
                .Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
                .ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private void RegisterLazy(Type type, Func<object> factory)
        {
            var lazy = new Lazy<object>(factory, LazyThreadSafetyMode.ExecutionAndPublication);
            SetResolver(type, () => lazy.Value);
        }

        private void SetResolver(Type type, Func<object> resolver)
        {
            lock (_lock)
                _resolvers[type] = resolver;
        }

        private bool TryGetResolver(Type type, out Func<object> resolver)
        {
            lock (_lock)
                return _resolvers.TryGetValue(type, out resolver);
        }
    }
}

namespace MvvmCross.Core
{
    /// <summary>
    /// Boots the core: a fresh container with the core services, then the platform's services
    /// (<see cref="InitializePlatformServices"/>: the view presenter and the main-thread dispatcher),
    /// then the app (<see cref="IMvxApplication.Initialize"/>, which registers the app's services
    /// and its start view model).
    /// </summary>
    public abstract class MvxSetup
    {
        public bool IsInitialized { get; private set; }

        public virtual void Initialize()
        {
            var ioc = new MvxIoCContainer();
            Mvx.IoCProvider = ioc;
            ioc.RegisterSingleton<IMvxIoCProvider>(ioc);
            InitializeCoreServices(ioc);
            InitializePlatformServices(ioc);

            var app = CreateApp(ioc);
            ioc.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();

            InitializeLastChance(ioc);
            IsInitialized = true;
        }

        protected virtual void InitializeCoreServices(IMvxIoCProvider ioc)
        {
            ioc.RegisterSingleton<IMvxJsonConverter>(new MvxJsonConverter());
            ioc.LazyConstructAndRegisterSingleton<IMvxNavigationSerializer, MvxNavigationSerializer>();
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
            ioc.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
            ioc.LazyConstructAndRegisterSingleton<IMvxViewDispatcher, MvxViewDispatcher>();
        }

        /// <summary>The platform registers here its <see cref="IMvxViewPresenter"/> and <see cref="IMvxMainThreadAsyncDispatcher"/>.</summary>
        protected virtual void InitializePlatformServices(IMvxIoCProvider ioc) { }

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider ioc);

        protected virtual void InitializeLastChance(IMvxIoCProvider ioc) { }
    }

    public class MvxSetup<TApplication> : MvxSetup where TApplication : class, IMvxApplication
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider ioc) => ioc.IoCConstruct<TApplication>();
    }
}
