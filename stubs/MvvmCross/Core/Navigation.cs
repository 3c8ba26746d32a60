// Stands in for MvvmCross's navigation service, view dispatcher, view presenter and main-thread dispatcher.
using MvvmCross.Navigation.EventArguments;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Navigation.EventArguments
{
    public enum NavigationMode
    {
        Show,
        Close,
        Closed
    }

    public interface IMvxNavigateEventArgs
    {
        IMvxViewModel ViewModel { get; }
        NavigationMode Mode { get; }
        bool Cancel { get; set; }
    }

    public class MvxNavigateEventArgs : EventArgs, IMvxNavigateEventArgs
    {
        public MvxNavigateEventArgs(IMvxViewModel viewModel, NavigationMode mode)
        {
            ViewModel = viewModel;
            Mode = mode;
        }

        public IMvxViewModel ViewModel { get; }
        public NavigationMode Mode { get; }
        public bool Cancel { get; set; }
    }
}

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        /// <summary>Raised after a view model was closed through <see cref="Close"/> (Mode = Close).</summary>
        event EventHandler<IMvxNavigateEventArgs> DidClose;

        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Close(IMvxViewModel viewModel);
    }

    /// <summary>
    /// Builds the view model through the container, runs Prepare()/Prepare(param)/Initialize(),
    /// then hands an instance request to the platform's <see cref="IMvxViewPresenter"/>.
    /// </summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        public event EventHandler<IMvxNavigateEventArgs> DidClose;

        public async Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            var viewModel = (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            viewModel.Prepare();
            await viewModel.Initialize().ConfigureAwait(false);
            return await Show(viewModel).ConfigureAwait(false);
        }

        public async Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            viewModel.Prepare();
            viewModel.Prepare(param);
            await viewModel.Initialize().ConfigureAwait(false);
            return await Show(viewModel).ConfigureAwait(false);
        }

        public async Task<bool> Close(IMvxViewModel viewModel)
        {
            var closed = await Mvx.IoCProvider.Resolve<IMvxViewPresenter>().Close(viewModel).ConfigureAwait(false);
            DidClose?.Invoke(this, new MvxNavigateEventArgs(viewModel, NavigationMode.Close));
            return closed;
        }

        private Task<bool> Show(IMvxViewModel viewModel)
            => Mvx.IoCProvider.Resolve<IMvxViewPresenter>().Show(new MvxViewModelInstanceRequest(viewModel));
    }
}

namespace MvvmCross.Views
{
    /// <summary>
    /// Implemented and registered by the platform. Show gets an <see cref="MvxViewModelInstanceRequest"/>
    /// from navigation, or a plain request (view model type + parameter bundle) from
    /// <see cref="IMvxViewDispatcher.ShowViewModel"/>; the view then gets its view model from
    /// <see cref="IMvxViewModelLoader"/>. Both may be called from any thread.
    /// </summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    public interface IMvxViewDispatcher
    {
        Task<bool> ShowViewModel(MvxViewModelRequest request);
    }

    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        public Task<bool> ShowViewModel(MvxViewModelRequest request)
            => Mvx.IoCProvider.Resolve<IMvxViewPresenter>().Show(request);
    }
}

namespace MvvmCross.Base
{
    /// <summary>Implemented and registered by the platform (its UI thread).</summary>
    public interface IMvxMainThreadAsyncDispatcher
    {
        bool IsOnMainThread { get; }
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
        Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true);
    }

    /// <summary>
    /// Base for a platform dispatcher: the platform only says whether the caller is on the UI thread
    /// and how to post an action to it; runs inline when already there.
    /// </summary>
    public abstract class MvxMainThreadAsyncDispatcher : IMvxMainThreadAsyncDispatcher
    {
        public abstract bool IsOnMainThread { get; }

        /// <summary>Queues <paramref name="action"/> on the UI thread.</summary>
        protected abstract void Post(Action action);

        public Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true)
            => ExecuteOnMainThreadAsync(() => { action(); return Task.CompletedTask; }, maskExceptions);

        public async Task ExecuteOnMainThreadAsync(Func<Task> action, bool maskExceptions = true)
        {
            try
            {
                if (IsOnMainThread)
                {
                    await action();
                    return;
                }
                var done = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
                Post(() =>
                {
                    try
                    {
                        done.SetResult(action());
                    }
                    catch (Exception e)
                    {
                        done.SetException(e);
                    }
                });
                await await done.Task;
            }
            catch (Exception) when (maskExceptions)
            {
            }
        }
    }
}
