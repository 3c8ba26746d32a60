// Stands in for MvvmCross (Android platform): MvxActivity<TViewModel>, MvxStartActivity, MvxAndroidApplication.
using System.Runtime.ExceptionServices;
using Android.App;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// An activity with a view model: the one the navigation built (handed over in the intent),
    /// otherwise one the loader builds from the request in the intent or from the default request.
    /// The view model hears of the activity's lifecycle.
    /// </summary>
    public abstract class MvxActivity : AppCompatActivity
    {
        private const string SavedStateKey = "MvxSavedState";
        private static readonly List<MvxActivity> Alive = new List<MvxActivity>();

        /// <summary>
        /// In this stub, setting ViewModel only stores the value. In MvvmCross, the setter also
        /// sets the activity's binding DataContext and calls OnViewModelSet. This stub has neither,
        /// so no bindings are refreshed when the view model changes.
        /// </summary>
        public IMvxViewModel ViewModel { get; set; }

        /// <summary>What to load when the intent carries no request.</summary>
        protected abstract MvxViewModelRequest DefaultRequest();

        /// <summary>The created, not yet destroyed activity that shows <paramref name="viewModel"/>.</summary>
        internal static MvxActivity Showing(IMvxViewModel viewModel)
        {
            lock (Alive)
                return Alive.LastOrDefault(a => ReferenceEquals(a.ViewModel, viewModel));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            MvxAndroidApplication.EnsureSetupInitialized();
            base.OnCreate(savedInstanceState);
            ViewModel ??= Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(Request(), SavedState(savedInstanceState));
            lock (Alive)
                Alive.Add(this);
            ViewModel.ViewCreated();
        }

        private MvxViewModelRequest Request()
        {
            var instance = MvxAndroidViewPresenter.TakeViewModel(Intent.GetStringExtra(MvxAndroidViewPresenter.ViewModelInstanceKey));
            if (instance != null)
                return new MvxViewModelInstanceRequest(instance);
            var launchData = Intent.GetStringExtra(MvxAndroidViewPresenter.LaunchDataKey);
            if (launchData != null)
                return Mvx.IoCProvider.Resolve<IMvxNavigationSerializer>().Serializer.DeserializeObject<MvxViewModelRequest>(launchData);
            return DefaultRequest();
        }

        private static IMvxBundle SavedState(Bundle savedInstanceState)
        {
            var saved = savedInstanceState?.GetBundle(SavedStateKey);
            return saved == null ? null : new MvxBundle(saved.KeySet().ToDictionary(k => k, k => saved.GetString(k)));
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            var state = new MvxBundle();
            ViewModel?.SaveState(state);
            var saved = new Bundle();
            foreach (var entry in state.Data)
                saved.PutString(entry.Key, entry.Value);
            outState.PutBundle(SavedStateKey, saved);
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            lock (Alive)
                Alive.Remove(this);
            ViewModel?.ViewDestroy(IsFinishing);
            base.OnDestroy();
        }
    }

    public abstract class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        protected override MvxViewModelRequest DefaultRequest() => MvxViewModelRequest<TViewModel>.GetDefaultRequest();
    }

    /// <summary>The launcher activity: shows its layout (none for 0) and starts the app's first view model.</summary>
    public abstract class MvxStartActivity : AppCompatActivity
    {
        private readonly int _resourceId;

        protected MvxStartActivity(int resourceId)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidApplication.EnsureSetupInitialized();
            base.OnCreate(bundle);
            if (_resourceId != 0)
                SetContentView(_resourceId);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // A failure of the first navigation surfaces on the UI thread, as an app crash would.
            Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync().ContinueWith(
                start => RunOnUiThread(() => ExceptionDispatchInfo.Throw(start.Exception.InnerException)),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    /// <summary>The app: <see cref="Instance"/> is the running one; its OnCreate runs the setup once.</summary>
    public abstract class MvxAndroidApplication : Application
    {
        private static readonly object SetupLock = new object();
        private MvxSetup _setup;

        public static MvxAndroidApplication Instance { get; private set; }

        protected MvxAndroidApplication()
        {
            Instance = this;
        }

        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Instance = this;
        }

        public override void OnCreate()
        {
            base.OnCreate();
            EnsureSetupInitialized();
        }

        /// <summary>The app's setup; none by default.</summary>
        protected virtual MvxSetup CreateSetup() => null;

        internal static void EnsureSetupInitialized()
        {
            lock (SetupLock)
            {
                var application = Instance;
                if (application == null || application._setup != null)
                    return;
                application._setup = application.CreateSetup();
                application._setup?.Initialize();
            }
        }
    }

    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication
    {
        protected MvxAndroidApplication() { }

        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override MvxSetup CreateSetup() => new TMvxAndroidSetup();
    }
}
