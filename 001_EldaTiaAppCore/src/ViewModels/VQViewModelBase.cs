/*
 * Base view model that wraps MvvmCross navigation and exposes plain callbacks for loading
 * indicators, dialogs, UI refreshes and sync completion, which views subscribe to. Derived view
 * models run async work through AttachLoading, which sets IsLoading and fires the start and end
 * callbacks around it. They also override the empty lifecycle hooks such as Activate, Refresh and
 * Cleanup. ViewDestroy calls Cleanup before the base teardown.
 */
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using MvvmCross;
using System;
using MvvmCross.Commands;
using EldaTia.App.Core.Localization;

namespace EldaTia.App.Core.ViewModels
{
    // Handlers of the message callbacks below; callers may leave the trailing arguments out.
    public delegate void DefaultMessageHandler(string title, string message, string confirmLabel, string cancelLabel = null, Action resultAction = null, Action cancelAction = null);
    public delegate void DefaultMessageThreeActionHandler(string title, string message, string firstLabel, string secondLabel = null, string thirdLabel = null, Action firstAction = null, Action secondAction = null, Action thirdAction = null);
    public delegate void AlertMessageHandler(string title, string message, object messageType, TimeSpan? duration = null, Action onTapped = null, Action onDismiss = null);

    /// <summary>
    /// ViewModel base class which implements the base logic to control
    /// navigation between views.
    /// </summary>
    public class VQViewModelBase : MvxViewModel
    {
        /// <summary>
        /// Plain delegate fields, not events, so any holder can replace or invoke them; every use
        /// in this class checks for null.
        /// </summary>
        public Action OnLoadingStart;
        public Action OnLoadingEnd;
        public Action OnLoadingAsyncStart;
        public Action OnLoadingAsyncEnd;

        public DefaultMessageHandler OnDefaultMessage;
        public DefaultMessageThreeActionHandler OnDefaultMessageThreeAction;
        public AlertMessageHandler OnAlertMessage;
        public Action OnUIUpdate;
        public Action OnSyncEnd;

        /// <summary>
        /// A new command is created on every read, so two reads return different instances.
        /// </summary>
        public IMvxAsyncCommand CloseCommand
        {
            get
            {
                return new MvxAsyncCommand(
                    async () => { await CloseAsync(); });
            }
        }

        private bool _isLoading = false;
        public bool IsLoading
        {
            get { return _isLoading; }
            // SetProperty raises the change notification only when the value actually changes.
            set { SetProperty(ref _isLoading, value); }
        }


        public VQViewModelBase()
        {
        }

        public void CloseViewModel()
        {
            Close(this);
        }

        public void Close(IMvxViewModel model)
        {
            // The returned task is not awaited, so the caller continues without waiting for the
            // close.
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(model);
        }

        protected async Task<bool> CloseAsync()
        {
            return await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(this);
        }

        public bool ShowViewModel<T>() where T : MvxViewModel
        {
            var navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<T>();
            // Returns true while navigation is still running; once it has completed, returns the
            // navigation's own result. Example: a navigation that finished with false gives false.
            return !navigation.IsCompleted || navigation.Result;
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
        }

        /// <summary>
        /// Empty hooks for derived classes to override; nothing in this class calls them.
        /// </summary>
        public virtual void Activate() { }

        public virtual void Refresh() { }

        public virtual void Dispose() { }

        public virtual void Reactivate() { }

        /// <summary>
        /// Attach loading indicator to task list and handles loading indicator lifecycle
        /// </summary>
        /// <returns>The Task to be awaited</returns>
        /// <param name="tasks">Asynchronous Task List</param>
        protected virtual async Task AttachLoading(params Task[] tasks)
        {
            // The tasks are already running when passed in. A failure propagates to the caller
            // after the finally resets the loading state, and an empty list still fires both start
            // and end.
            try
            {
                IsLoading = true;
                OnLoadingStart?.Invoke();
                await Task.WhenAll(tasks);
            }
            finally
            {
                IsLoading = false;
                OnLoadingEnd?.Invoke();
            }
        }

        /// <summary>
        /// Unlike the other overloads, this one catches failures and hands them to HandleException,
        /// so awaiting it does not throw.
        /// </summary>
        protected virtual async Task AttachLoading(Func<Task> a)
        {
            try
            {
                IsLoading = true;
                OnLoadingStart?.Invoke();
                await a();
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                IsLoading = false;
                OnLoadingEnd?.Invoke();
            }
        }

        /// <summary>
        /// Returns the delegate's result; exceptions propagate after the finally resets the loading
        /// state.
        /// </summary>
        protected virtual async Task<T> AttachLoading<T>(Func<Task<T>> a)
        {
            try
            {
                IsLoading = true;
                OnLoadingStart?.Invoke();
                return await a();
            }
            finally
            {
                IsLoading = false;
                OnLoadingEnd?.Invoke();
            }
        }

        protected string GetFriendlyMessage(Exception ex)
        {
            return "";
        }

        protected virtual void HandleException(Exception ex)
        {
            // Cancellation is ignored. Other exceptions go through GetFriendlyMessage, which
            // returns an empty string here.
            if (ex is OperationCanceledException)
            {
                return;
            }

            var message = GetFriendlyMessage(ex);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Derived cleanup runs before the MvvmCross teardown.
            Cleanup();
            base.ViewDestroy(viewFinishing);
        }

        protected virtual void Cleanup() { }
    }
}
