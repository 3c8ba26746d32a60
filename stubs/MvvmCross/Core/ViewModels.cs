// Stands in for MvvmCross's view models (MvxViewModel, bundles, requests, loader, MvxApplication and app start).
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using MvvmCross.Base;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModel : INotifyPropertyChanged
    {
        void Prepare();
        Task Initialize();

        /// <summary>Navigation parameters as strings (e.g. "parameter" → JSON); calls InitFromBundle.</summary>
        void Init(IMvxBundle parameters);
        /// <summary>Saved state handed back when the view is rebuilt; calls ReloadFromBundle.</summary>
        void ReloadState(IMvxBundle state);
        /// <summary>Asks the view model to write its state; calls SaveStateToBundle.</summary>
        void SaveState(IMvxBundle state);

        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : IMvxViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected MvxViewModel() { }

        public virtual void Prepare() { }

        public virtual Task Initialize() => Task.CompletedTask;

        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }

        void IMvxViewModel.Init(IMvxBundle parameters) => InitFromBundle(parameters ?? new MvxBundle());
        void IMvxViewModel.ReloadState(IMvxBundle state) => ReloadFromBundle(state ?? new MvxBundle());
        void IMvxViewModel.SaveState(IMvxBundle state) => SaveStateToBundle(state);

        protected virtual void InitFromBundle(IMvxBundle parameters) { }
        protected virtual void ReloadFromBundle(IMvxBundle state) { }
        protected virtual void SaveStateToBundle(IMvxBundle bundle) { }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// PropertyChanged is raised inline on the calling thread here; MvvmCross view models by
        /// default raise it on the main thread through the dispatcher.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>Runs on the platform's main thread; inline when no dispatcher is registered.</summary>
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            if (Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher))
            {
                dispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);
                return;
            }
            try
            {
                action();
            }
            catch (Exception) when (maskExceptions)
            {
            }
        }

        protected async Task InvokeOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            if (Mvx.IoCProvider.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher))
            {
                await dispatcher.ExecuteOnMainThreadAsync(action, maskExceptions);
                return;
            }
            try
            {
                await action();
            }
            catch (Exception) when (maskExceptions)
            {
            }
        }
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
        /// <summary>Stores the public properties of <paramref name="toStore"/> as strings in Data.</summary>
        void Write(object toStore);
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle() : this(new Dictionary<string, string>()) { }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }

        public void Write(object toStore)
        {
            foreach (var property in toStore.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                Data[property.Name] = property.GetValue(toStore)?.ToString();
            }
        }
    }

    /// <summary>What a view presenter is asked to show: the view model type plus string bundles.</summary>
    public class MvxViewModelRequest
    {
        public MvxViewModelRequest() { }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data ?? new Dictionary<string, string>();
            PresentationValues = presentationBundle?.Data ?? new Dictionary<string, string>();
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; } = new Dictionary<string, string>();
        public IDictionary<string, string> PresentationValues { get; set; } = new Dictionary<string, string>();
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle, IMvxBundle presentationBundle)
            : base(typeof(TViewModel), parameterBundle, presentationBundle) { }

        public static MvxViewModelRequest<TViewModel> GetDefaultRequest() => new MvxViewModelRequest<TViewModel>(null, null);
    }

    /// <summary>A request for a view model already built (and prepared) by the navigation service.</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; }
    }

    /// <summary>Gives a view its view model: the one in an instance request, or a new one built from the request.</summary>
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest)
            {
                if (savedState != null)
                    instanceRequest.ViewModelInstance.ReloadState(savedState);
                return instanceRequest.ViewModelInstance;
            }

            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            viewModel.Init(new MvxBundle(request.ParameterValues));
            if (savedState != null)
                viewModel.ReloadState(savedState);
            viewModel.Prepare();
            viewModel.Initialize();
            return viewModel;
        }
    }

    public interface IMvxNavigationSerializer
    {
        IMvxJsonConverter Serializer { get; }
    }

    public class MvxNavigationSerializer : IMvxNavigationSerializer
    {
        public MvxNavigationSerializer(IMvxJsonConverter serializer)
        {
            Serializer = serializer;
        }

        public IMvxJsonConverter Serializer { get; }
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        /// <summary>The app registers its services here and calls RegisterAppStart.</summary>
        public virtual void Initialize() { }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
            => Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
    }

    public interface IMvxAppStart
    {
        bool IsStarted { get; }
        void Start(object hint = null);
        Task StartAsync(object hint = null);
    }

    /// <summary>Navigates to the first view model, once.</summary>
    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public bool IsStarted { get; private set; }

        public void Start(object hint = null) => StartAsync(hint);

        public async Task StartAsync(object hint = null)
        {
            if (IsStarted)
                return;
            IsStarted = true;
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
        }
    }
}
