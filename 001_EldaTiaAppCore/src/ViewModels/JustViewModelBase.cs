/*
 * Serves as the shared base for the app's view models. It connects each instance to the global
 * AppManager services (web API helper, sync engine, sync properties, user preferences) and passes
 * their events on through public Action fields that a view assigns. Activate subscribes to
 * messenger, sync, upload-progress, network and permission events, and Dispose releases them;
 * MenuViewModel and RecruitmentScannerViewModel skip parts of that wiring. Login either goes
 * online (version check, then a credential request) or compares against stored credentials
 * offline, and both paths record the outcome in StaticConf flags that refresh, logout and sync
 * checks read later. Navigation helpers build parameter objects for the MvvmCross navigation
 * service, and DidClose handlers carry BackHome and SaveOrderDone back from the week-closing
 * screens.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Utilities;
using EldaTia.App.Core.DBEngine;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using static EldaTia.App.Core.Utilities.EldaTiaRoles;
using Microsoft.Maui.Devices;
using AnalyticsTrack.SDK.Enums;
using System.Linq;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Networking;
using Newtonsoft.Json.Linq;
using static Microsoft.Maui.ApplicationModel.Permissions;
using MvvmCross.Logging;
using MvvmCross.Localization;
using Microsoft.Maui.Storage;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// Most callbacks below are plain Action fields, not events. The owning view assigns them, and
    /// each is invoked with ?. so an unassigned one is skipped. OnLoginSuccess is the exception:
    /// the login paths throw if it is unassigned.
    /// </summary>
    public class JustViewModelBase : VQViewModelBase
    {
        internal const string ParameterName = "parameter";
        /// <summary>
        /// Cleared at each Activate and raised only while OnUIUpdate runs after a sync.
        /// IsThereSomeToSync reads it first, so a check started from inside that UI refresh does
        /// nothing.
        /// </summary>
        private bool _avoidCheckSync { get; set; }
        public Action OnPropertiesUpdated;
        public Action OnLogoutInvoke;
        public Action<bool> OnAppNotSupportedRequest;
        public Action<bool> OnAppNeedToSync;
        public Action<string> OnOpenUrlRequest;
        public Action<string, int?> OnUploadProgressStart;
        public Action<string, int?> OnUploadProgressUpdate;
        public Action OnUploadProgressEnd;
        public Action<string> OpenWebView;
        public Action OnLoginSuccess;
        public Action<string> OnLoginOrResetError;
        public Action OnLoginNeedChangePassword;
        public Action OnCloseActivityInvoke;
        public Action OnCloseAllActivitiesInvoke;
        /// <summary>
        /// Created once in the constructor with this view model as sender and reused for every
        /// publish, so no new message object is built per close request.
        /// </summary>
        private CloseActivity _closeActivityInvokedObj;
        private CloseAllActivities _closeAllActivityInvokedObj;
        public bool BackHome { get; private set; }
        public bool SaveOrderDone { get; private set; }
        public INetworkManager NetworkManager { get; private set; }
        public IPermissionService PermissionManager { get; private set; }
        public ILocationService LocationManager { get; private set; }
        protected IMvxMessenger MessengerInstance;
        /// <summary>
        /// Tokens from the messenger subscriptions made in Activate. Dispose unsubscribes with them
        /// only when they are non-null, so a view model that never activated disposes cleanly.
        /// </summary>
        private MvxSubscriptionToken _tokenMessageCloseActivity;
        private MvxSubscriptionToken _tokenMessageCloseAllActivities;
        /// <summary>
        /// Each read builds a new binder, with an empty namespace and the runtime type name, so a
        /// derived view model looks up texts under its own class name.
        /// </summary>
        public IMvxLanguageBinder TextSource
        {
            get { return new MvxLanguageBinder("", GetType().Name); }
        }
        /// <summary>
        /// Wraps ExecuteCheckConnectivity in an async lambda, so executing the command does not
        /// wait for the check to finish.
        /// </summary>
        public MvxCommand CheckConnectivity;
        public Action<string> OnCloudApiChecked;
        public Action<BasePermission> OnAskingPermission;
        public Action<BasePermission> OnDeniedPermission;

        public virtual void TranslateView() { }

        /// <summary>
        /// Resolves services from the MvvmCross IoC container, so the container must already be set
        /// up when any view model is built.
        /// </summary>
        public JustViewModelBase()
        {
            MessengerInstance = Mvx.IoCProvider.Resolve<IMvxMessenger>();

            // Network listening starts here. The change handler is attached later, in Activate.
            SetNetworkManager();
            SetLocationManager();

            CheckConnectivity = new MvxCommand(async () => { await ExecuteCheckConnectivity(); });

            // The close messages hold a reference to this instance, so subscribers can tell which
            // view model asked for the close.
            _closeActivityInvokedObj = new CloseActivity(this);
            _closeAllActivityInvokedObj = new CloseAllActivities(this);

            //Se è saltata la login, si resettano le variabili del web api service
            if (StaticConf.isLoginSkipped)
            {
                AppManager.Instance.WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
            }
            // A null IsNotFirstInstallation counts as false, so an install with no stored flag
            // initialises the data context as a first installation.
            ApplicationDataContext.Init(AppManager.Instance.JustUserPreferences.IsNotFirstInstallation.HasValue ? AppManager.Instance.JustUserPreferences.IsNotFirstInstallation.Value : false);
            // Every error the data context collected during Init is sent to analytics at error
            // level. Construction still goes on.
            foreach (ApplicationDataContextErrors error in ApplicationDataContext.Instance.GetErrors())
            {
                Analytics.Track(error.Message, error.ClassName + " " + error.MethodName, error.StackTrace, AnalyticsLevels.Errore);
            }
        }

        private void SetLocationManager()
        {
            LocationManager = Mvx.IoCProvider.Resolve<ILocationService>();
        }

        /// <summary>
        /// Removes both handlers before adding them, so a second call does not subscribe this
        /// instance twice to the shared permission service.
        /// </summary>
        private void SetPermissionManager()
        {
            PermissionManager = Mvx.IoCProvider.Resolve<IPermissionService>();
            PermissionManager.OnAskingPermission -= PermissionManager_OnAskingPermission;
            PermissionManager.OnDeniedPermission -= PermissionManager_OnDeniedPermission;
            PermissionManager.OnAskingPermission += PermissionManager_OnAskingPermission;
            PermissionManager.OnDeniedPermission += PermissionManager_OnDeniedPermission;
        }

        private void PermissionManager_OnDeniedPermission(object sender, BasePermission e)
        {
            DoDeniedPermission(e);
        }

        /// <summary>
        /// For location permissions (always or when in use), the fixed GPS notice appears first.
        /// The view's OnDeniedPermission callback then runs for every kind of permission.
        /// </summary>
        protected virtual void DoDeniedPermission(BasePermission e)
        {
            if (e is LocationAlways || e is LocationWhenInUse)
            {
                OnDefaultMessage?.Invoke("Autorizzazione negata", "L'App non è abilitata ad usare il GPS", "Ok", null, null, null);
            }
            OnDeniedPermission?.Invoke(e);
        }

        private void PermissionManager_OnAskingPermission(object sender, BasePermission e)
        {
            DoAskingPermission(e);
        }

        /// <summary>
        /// Overridable hook. The base only forwards the permission to the view's OnAskingPermission
        /// callback.
        /// </summary>
        protected virtual void DoAskingPermission(BasePermission e)
        {
            OnAskingPermission?.Invoke(e);
        }

        private void SetNetworkManager()
        {
            NetworkManager = Mvx.IoCProvider.Resolve<INetworkManager>();
            NetworkManager.StartListening();
        }

        /// <summary>
        /// Navigates without parameters and does not wait for the result of the returned task.
        /// </summary>
        public void NavigateTo<ViewModel>() where ViewModel : VQViewModelBase
        {
            var navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            navigationService.Navigate<ViewModel>();
        }

        /// <summary>
        /// With no internet, the alert is shown for 5 seconds, and the 5000 ms delay holds the
        /// close until the alert has run out. So the screen closes only after the user could read
        /// it.
        /// </summary>
        private async Task ExecuteCheckConnectivity()
        {
            if (!await NetworkManager.IsInternetAvailableAsync())
            {
                OnAlertMessage?.Invoke(
                    AppResources.JustViewModelBase_Attenzione,
                    AppResources.JustViewModelBase_CheckInternetConnection,
                    LanguageKeys.MessageType.Error,
                    new TimeSpan(0, 0, 5));

                await Task.Delay(5000);
                CloseViewModel();
            }
        }

        /// <summary>
        /// Decides at startup whether the login screen can be skipped. That requires preferences
        /// that are not the first installation and a non-empty stored password. In every other case
        /// both StaticConf flags become false. When the first-installation flag is false or
        /// missing, the stored password is also cleared, so an old password cannot skip login
        /// later.
        /// </summary>
        public virtual void SetStaticConfLoginStatus()
        {
            if (AppManager.Instance.JustUserPreferences != null)
            {
                // IsNotFirstInstallation is a nullable bool. Its != null check and HasValue test
                // the same thing, and both branches that do not pass it treat the install as a
                // first one.
                if (AppManager.Instance.JustUserPreferences.IsNotFirstInstallation != null && AppManager.Instance.JustUserPreferences.IsNotFirstInstallation.HasValue)
                {
                    if (AppManager.Instance.JustUserPreferences.IsNotFirstInstallation.Value)
                    {
                        if (!string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.Password))
                        {
                            StaticConf.isLoginSkipped = true;
                            StaticConf.isLogged = true;
                        }
                        else
                        {
                            StaticConf.isLoginSkipped = false;
                            StaticConf.isLogged = false;
                        }
                    }
                    else
                    {
                        AppManager.Instance.JustUserPreferences.Password = string.Empty;
                        StaticConf.isLoginSkipped = false;
                        StaticConf.isLogged = false;
                    }
                }
                else
                {
                    AppManager.Instance.JustUserPreferences.Password = string.Empty;
                    StaticConf.isLoginSkipped = false;
                    StaticConf.isLogged = false;
                }
            }
        }

        /// <summary>
        /// BackHome has a private setter, so this and ManageCloseWeekAction are the only ways to
        /// change it from outside the getter.
        /// </summary>
        public void SetBackHome(bool val)
        {
            BackHome = val;
        }

        public void SetOrderSaved(bool val)
        {
            SaveOrderDone = val;
        }

        #region Navigation methods

        /// <summary>
        /// Show View Model senza attendere il completamento della navigazione
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <typeparam name="TParams"></typeparam>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected bool ShowViewModel<TViewModel, TParams>(TParams parameter)
            where TViewModel : IMvxViewModel<TParams>
            where TParams : VQMvxParams
        {
            _ = ShowViewModelAsync<TViewModel, TParams>(parameter);
            return true;
        }

        /// <summary>
        /// The navigation service is resolved on each call. Any exception while navigating is sent
        /// to analytics and turned into false, so callers get no exception from a failed
        /// navigation.
        /// </summary>
        protected async Task<bool> ShowViewModelAsync<TViewModel, TParams>(TParams parameter)
            where TViewModel : IMvxViewModel<TParams>
            where TParams : VQMvxParams
        {
            try
            {
                IMvxNavigationService navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
                return await navigationService.Navigate<TViewModel, TParams>(parameter);
            }
            catch (Exception exp)
            {
                Analytics.Track("Errore passaggio parametro", "JustViewModel ShowViewModel<TViewModel>", exp.StackTrace, AnalyticsLevels.Errore);
                return false;
            }
        }

        #endregion

        #region spreadable methods
        /// <summary>
        /// Runs each time the view becomes active. The -= before each += keeps handlers on the
        /// shared AppManager singletons from stacking up when Activate runs more than once on the
        /// same instance.
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            _avoidCheckSync = false;
            // A pending-sync check still running for a screen that was active before is stopped
            // before this screen attaches its own handlers.
            AppManager.Instance.SyncAllData.StopCheckIsThereSomeToSync();

            AppManager.Instance.SyncPropertiesJust.OnPropertiesUpdated += ReloadSyncProperties;

            if (GetType() != typeof(MenuViewModel)) //MenuViewModel is loaded every time the user open the app, so it could happen that the subscribe occours more times
            {
                // The messenger delivers CloseActivity and CloseAllActivities to every subscribed
                // view model. Each one then runs its own view's close callback.
                _tokenMessageCloseActivity = MessengerInstance.Subscribe<CloseActivity>(obj =>
                {
                    OnCloseActivityInvoke?.Invoke();
                });

                _tokenMessageCloseAllActivities = MessengerInstance.Subscribe<CloseAllActivities>(obj =>
                {
                    OnCloseAllActivitiesInvoke?.Invoke();
                });

                //CLOUD API
                AppManager.Instance.WebApiHelper.OnAppNotSupportedInvoked -= HandleAppNotSupportedRequest;
                AppManager.Instance.WebApiHelper.OnAppNotSupportedInvoked += HandleAppNotSupportedRequest;

                // The recruitment scanner gets no sync messages or upload-progress callbacks,
                // neither from the sync engine nor from the web API helper. It still receives the
                // app-not-supported and network events.
                if (GetType() != typeof(RecruitmentScannerViewModel))
                {
                    AppManager.Instance.SyncAllData.OnSyncMessage -= HandleSyncMessageRecived;
                    AppManager.Instance.SyncAllData.OnSyncMessage += HandleSyncMessageRecived;
                    AppManager.Instance.SyncAllData.OnUploadProgressStart -= HandleProgressBarStart;
                    AppManager.Instance.SyncAllData.OnUploadProgressStart += HandleProgressBarStart;
                    AppManager.Instance.SyncAllData.OnUploadProgressUpdate -= HandleProgressBarUpdate;
                    AppManager.Instance.SyncAllData.OnUploadProgressUpdate += HandleProgressBarUpdate;
                    AppManager.Instance.SyncAllData.OnUploadProgressEnd -= HandleProgressBarEnd;
                    AppManager.Instance.SyncAllData.OnUploadProgressEnd += HandleProgressBarEnd;
                    AppManager.Instance.WebApiHelper.OnUploadProgressStart -= HandleProgressBarStart;
                    AppManager.Instance.WebApiHelper.OnUploadProgressStart += HandleProgressBarStart;
                    AppManager.Instance.WebApiHelper.OnUploadProgressUpdate -= HandleProgressBarUpdate;
                    AppManager.Instance.WebApiHelper.OnUploadProgressUpdate += HandleProgressBarUpdate;
                    AppManager.Instance.WebApiHelper.OnUploadProgressEnd -= HandleProgressBarEnd;
                    AppManager.Instance.WebApiHelper.OnUploadProgressEnd += HandleProgressBarEnd;
                }

                NetworkManager.OnNetworkAccessChanged -= HandleNetworkManagerChanged;
                NetworkManager.OnNetworkAccessChanged += HandleNetworkManagerChanged;

                // Resolving and subscribing the permission service here, not in the constructor,
                // ties permission prompts to the view model that is active at the moment.
                SetPermissionManager();
            }

            // On every platform except Android, activation may open the cloud API page, as long as
            // CheckCloudUrl's conditions hold.
            if (Microsoft.Maui.Devices.DeviceInfo.Platform != Microsoft.Maui.Devices.DevicePlatform.Android)
            {
                CheckCloudUrl();
            }
        }

        /// <summary>
        /// Any access state other than full Internet, such as None, Local or ConstrainedInternet,
        /// shows the same error alert. Regaining a connection shows nothing.
        /// </summary>
        private void HandleNetworkManagerChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess != NetworkAccess.Internet)
            {
                OnAlertMessage?.Invoke(
                    AppResources.GenericMultiFile_Info,
                    "Non sei connesso ad internet!",
                    LanguageKeys.MessageType.Error);
            }
        }
        /// <summary>
        /// Opens the cloud URL only once the user is logged in and StaticConf.hasCheckCloudApiURL
        /// is still false. The loading flag is set before the background lookup begins.
        /// </summary>
        public void CheckCloudUrl()
        {
            if (StaticConf.isLogged && !StaticConf.hasCheckCloudApiURL)
            {
                StaticConf.isCheckCloudApiLoading = true;
                OpenUrlFromApi();
            }
        }

        /// <summary>
        /// Despite its name this runs synchronously. It resolves the URL on the calling thread and
        /// passes it to OnCloudApiChecked instead of opening a browser. An empty or null URL
        /// produces no callback.
        /// </summary>
        public void CheckCloudUrlAsync()
        {
            if (StaticConf.isLogged && !StaticConf.hasCheckCloudApiURL)
            {
                StaticConf.isCheckCloudApiLoading = true;
                var url = GetCloudApiUrl();
                if (!string.IsNullOrEmpty(url))
                {
                    OnCloudApiChecked?.Invoke(url);
                }
            }
        }

        public override void Reactivate()
        {
            base.Reactivate();

            if (Microsoft.Maui.Devices.DeviceInfo.Platform != Microsoft.Maui.Devices.DevicePlatform.Android)
            {
                CheckCloudUrl();
            }
        }

        /// <summary>
        /// An async void override: the framework cannot await it, and an exception after the first
        /// await will not reach the caller.
        /// </summary>
        public override async void Refresh()
        {
            base.Refresh();

            //Se è saltata la login, si resettano le variabili del web api service
            if (StaticConf.isLoginSkipped)
            {
                // When login was skipped, the sync properties are rebuilt from the stored user
                // preferences, because no login response filled them in this session.
                AppManager.Instance.SyncPropertiesJust.Reinitialize(AppManager.Instance.JustUserPreferences);
            }

            //se è richiesta la versione check cloud
            if (GetType() != typeof(MenuViewModel))
            {
                // A version check cached as "not supported" stops the refresh here, and the error
                // message that would otherwise follow is not shown.
                if (IsAppNotSupported())
                {
                    HandleAppNotSupportedRequest(false, false, true);
                    return;
                }

                // Asks the server for the supported version only when nothing is cached yet, the
                // screen is not MainViewModel and the user is not logged in.
                if (!AppManager.Instance.JustUserPreferences.IsAppSupported.HasValue && GetType() != typeof(MainViewModel) && !StaticConf.isLogged)
                {
                    //richiedo la versione solo se no mainViewModel e se non sono logato perchè logout manda già la richiesta sulla versione supportata
                    await RequestVersionAppSupported(true);
                }

                ShowLoginErrorMessage();
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in Activate, on the same MenuViewModel condition. The
        /// permission and network-change handlers are not removed here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            AppManager.Instance.SyncAllData.StopCheckIsThereSomeToSync();
            if (GetType() != typeof(MenuViewModel))
            {
                if (_tokenMessageCloseActivity != null)
                    MessengerInstance.Unsubscribe<CloseActivity>(_tokenMessageCloseActivity);

                if (_tokenMessageCloseAllActivities != null)
                    MessengerInstance.Unsubscribe<CloseAllActivities>(_tokenMessageCloseAllActivities);

                AppManager.Instance.WebApiHelper.OnAppNotSupportedInvoked -= HandleAppNotSupportedRequest;
                AppManager.Instance.SyncAllData.OnSyncMessage -= HandleSyncMessageRecived;
                AppManager.Instance.SyncAllData.OnUploadProgressStart -= HandleProgressBarStart;
                AppManager.Instance.SyncAllData.OnUploadProgressUpdate -= HandleProgressBarUpdate;
                AppManager.Instance.SyncAllData.OnUploadProgressEnd -= HandleProgressBarEnd;
                AppManager.Instance.WebApiHelper.OnUploadProgressStart -= HandleProgressBarStart;
                AppManager.Instance.WebApiHelper.OnUploadProgressUpdate -= HandleProgressBarUpdate;
                AppManager.Instance.WebApiHelper.OnUploadProgressEnd -= HandleProgressBarEnd;
            }

            AppManager.Instance.SyncPropertiesJust.OnPropertiesUpdated -= ReloadSyncProperties;
        }

        /// <summary>
        /// Handler for sync-property updates. It swaps in the new global instance before telling
        /// the view, so the view reads the updated values.
        /// </summary>
        private void ReloadSyncProperties(IJustSyncProperties updatedSyncProperties)
        {
            AppManager.Instance.SyncPropertiesJust = updatedSyncProperties;
            OnPropertiesUpdated?.Invoke();
        }
        #endregion

        #region Login methods

        public void CloseActivity()
        {
            MessengerInstance.Publish<CloseActivity>(_closeActivityInvokedObj);
        }

        /// <summary>
        /// Publishes CloseActivity first and CloseAllActivities second, so every subscriber
        /// receives both messages in that order.
        /// </summary>
        public void CloseAllActivities()
        {
            CloseActivity();
            MessengerInstance.Publish<CloseAllActivities>(_closeAllActivityInvokedObj);
        }


        /// <summary>
        /// Chooses the login path by connectivity. Online, the supported version is refreshed first
        /// and blocks login when the app is marked unsupported. Offline, login is allowed only if a
        /// CodIncaricata was stored by an earlier sync. Otherwise the first-login connectivity
        /// error is reported.
        /// </summary>
        protected async Task Login(string username, string password)
        {
            if (await NetworkManager.IsInternetAvailableAsync())
            {
                await RequestVersionAppSupported();
                if (IsAppNotSupported())
                {
                    HandleAppNotSupportedRequest(false, false, true);
                }
                else
                {
                    await LoginRequest(username, password);
                }
            }
            else if (!string.IsNullOrEmpty(AppManager.Instance.SyncPropertiesJust.CodIncaricata))
            {
                LoginOffline(username, password);
            }
            else
            {
                string message = AppResources.JustViewModelBase_CheckInternetConnectionFirstLogin;
                OnLoginOrResetError?.Invoke(message);
            }
        }

        /// <summary>
        /// With no stored answer the app counts as supported. Only an explicit false blocks login
        /// and sync.
        /// </summary>
        private bool IsAppNotSupported()
        {
            if (AppManager.Instance.JustUserPreferences.IsAppSupported.HasValue)
            {
                return !AppManager.Instance.JustUserPreferences.IsAppSupported.Value;
            }
            return false;
        }

        /// <summary>
        /// The status code from LoginAccess decides what happens. 200 goes on to the
        /// CodIncaricata/Azienda check. 400 is either an expired password or a credentials error.
        /// Any other status falls back to offline login with the server-down message, so stored
        /// credentials can still let the user in.
        /// </summary>
        private async Task LoginRequest(string username, string password)
        {
            // Returns early because IsUserAlreadyLogged has already shown its own error when a
            // different user is stored.
            if (IsUserAlreadyLogged(username))
            {
                return;
            }

            AppManager.Instance.WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
            var requestResponse = await AttachLoading(() => AppManager.Instance.WebApiHelper.LoginAccess(username, password));
            if (requestResponse.Item1 == HttpStatusCode.OK)
            {
                if (CheckCodInc(requestResponse.Item3))
                {
                    await LoginSuccess(requestResponse.Item3, username, password);
                }
                else
                {
                    string message = AppResources.JustViewModelBase_UserNotEnabled;
                    OnLoginOrResetError?.Invoke(message + username);
                }
            }
            else if (requestResponse.Item1 == HttpStatusCode.BadRequest)
            {
                if (IsPasswordExpired(requestResponse.Item3))
                {
                    OnDefaultMessage?.Invoke(
                        AppResources.JustViewModelBase_Attenzione,
                        AppResources.JustViewModelBase_PasswordExpiredAtLogin,
                        AppResources.JustViewModelBase_Aggiorna,
                        AppResources.JustViewModelBase_Annulla,
                        () =>
                        {
                            OnLoginNeedChangePassword?.Invoke();
                        });
                }
                else
                {
                    // An "invalid_grant" anywhere in the response text becomes the localized
                    // invalid-credentials message. Any other 400 text is shown to the user as it
                    // came back.
                    if (requestResponse.Item2.Contains("invalid_grant"))
                    {
                        OnLoginOrResetError?.Invoke(AppResources.JustViewModelBase_UsernameOrPasswordNotValid);
                    }
                    else
                    {
                        OnLoginOrResetError?.Invoke(requestResponse.Item2);
                    }
                }
            }
            else
            {
                LoginOffline(username, password, AppResources.JustViewModelBase_ServerDownOrConnectionIssues);
            }
        }

        /// <summary>
        /// Returns true, after showing "user not enabled" plus the name, when preferences hold a
        /// different non-empty username. Case is ignored, so "Mario" and "mario" count as the same
        /// user. With no stored username any user may proceed.
        /// </summary>
        private bool IsUserAlreadyLogged(string username)
        {
            if (!string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.Username) && !string.Equals(AppManager.Instance.JustUserPreferences.Username, username, StringComparison.OrdinalIgnoreCase))
            {
                string message = AppResources.JustViewModelBase_UserNotEnabled;
                OnLoginOrResetError?.Invoke(message + username);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the given credentials with the stored preferences using exact, case-sensitive
        /// equality. On a match it marks the session logged and login-skipped, as a restored
        /// session does. On a mismatch it reports the given message, or by default the
        /// invalid-credentials text.
        /// </summary>
        private void LoginOffline(string username, string password, string message = null)
        {
            if (AppManager.Instance.JustUserPreferences.Username == username && AppManager.Instance.JustUserPreferences.Password == password)
            {
                StaticConf.isLogged = true;
                // Timestamps in preferences are stored as milliseconds elapsed since
                // DateTime.MinValue in local time. The elapsed-time checks further down subtract
                // these values from the same expression.
                AppManager.Instance.JustUserPreferences.AppGoInBackgroundTime = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                AppManager.Instance.JustUserPreferences.ResetCodeActiveExist = false;

                // impostare come login saltata il trasferimento di info al menu imposta i parametri ricevuti correttamente
                StaticConf.isLoginSkipped = true;

                CheckLoginSuccessNull();
                OnLoginSuccess?.Invoke();
            }
            else
            {
                if (string.IsNullOrEmpty(message))
                    message = AppResources.JustViewModelBase_UsernameOrPasswordNotValid;
                OnLoginOrResetError?.Invoke(message);
            }
        }

        /// <summary>
        /// Both login paths call this just before invoking OnLoginSuccess, so the view must assign
        /// that callback before calling Login.
        /// </summary>
        private void CheckLoginSuccessNull()
        {
            if (OnLoginSuccess == null)
                throw new Exception("OnLoginSuccess è null");
        }

        /// <summary>
        /// Handles a successful online login. First-installation resets happen only when the flag
        /// is explicitly false; a null flag is left untouched. Sync properties and preferences are
        /// saved before the view hears of the success. The cloud URL check and device registration
        /// come after, and by then isLogged is already true.
        /// </summary>
        private async Task LoginSuccess(JObject loginResponse, string username, string password)
        {
            StaticConf.isLogged = true;
            AppManager.Instance.JustUserPreferences.AppGoInBackgroundTime = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
            if (AppManager.Instance.JustUserPreferences.IsNotFirstInstallation != null && AppManager.Instance.JustUserPreferences.IsNotFirstInstallation.HasValue)
            {
                if (!AppManager.Instance.JustUserPreferences.IsNotFirstInstallation.Value)
                {
                    AppManager.Instance.JustUserPreferences.IsNotFirstInstallation = true;
                    //quando è il primo accesso resetta i valori della data di sincronizzazione
                    StaticConf.syncForFirstLogin = true;
                    // On a first login the last-sync time is set to now and the pending-sync timer
                    // to 0, so the stale-sync warning does not fire right after install.
                    AppManager.Instance.JustUserPreferences.DateLastSync = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                    AppManager.Instance.JustUserPreferences.DateLastSyncTimer = 0;
                    AppManager.Instance.JustUserPreferences.IsEventSyncedPostFirstMigration = true;
                }
            }
            AppManager.Instance.AppUtilities.SaveSyncProperties(loginResponse, username, password);
            AppManager.Instance.AppUtilities.SaveUserPrefs();
            AppManager.Instance.JustUserPreferences.ResetCodeActiveExist = false;
            CheckLoginSuccessNull();
            OnLoginSuccess?.Invoke();
            CheckCloudUrl();
            AppManager.Instance.WebApiHelper.RegisterDevice();
            StaticConf.isFirstOpenApp = false;
            // Completes synchronously. The method has no real asynchronous work.
            await Task.FromResult<int>(0);
        }

        /// <summary>
        /// Reads CodIncaricata and Azienda from the nested "EldaTia" object of the login response.
        /// With no CodIncaricata stored, any account passes. Otherwise both codes must equal the
        /// stored ones, and the stored CodAzienda must be non-empty. A missing or malformed node
        /// throws, gets tracked, and leaves the result false.
        /// </summary>
        private bool CheckCodInc(JObject jsonResponse)
        {
            bool isValidIncaricata = false;
            try
            {
                JObject eldaTia = JObject.Parse(jsonResponse.GetValue("EldaTia").ToString());
                string codIncaricata = eldaTia.GetValue("CodIncaricata").ToString();
                string codAzienda = eldaTia.GetValue("Azienda").ToString();

                if (string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.CodIncaricata))
                {
                    isValidIncaricata = true;
                }
                else if (string.Equals(codIncaricata, AppManager.Instance.JustUserPreferences.CodIncaricata) && !string.IsNullOrEmpty(AppManager.Instance.JustUserPreferences.CodAzienda) && string.Equals(codAzienda, AppManager.Instance.JustUserPreferences.CodAzienda))
                {
                    isValidIncaricata = true;
                }
            }
            catch (Exception exp)
            {
                Analytics.Track(exp.Message, GetType().Name + " Funzione CheckCodInc", exp.StackTrace, AnalyticsLevels.Errore);
            }
            return isValidIncaricata;
        }

        /// <summary>
        /// True only when the response's "error" field is exactly "password_expired". A null
        /// response, a missing field or a parse exception all give false.
        /// </summary>
        private bool IsPasswordExpired(JObject jsonResponse)
        {
            try
            {
                if (jsonResponse != null)
                {
                    JToken token = null;
                    jsonResponse.TryGetValue("error", out token);
                    if (token != null)
                    {
                        var errorMsg = token.ToString();
                        if (string.Equals(errorMsg, "password_expired"))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Analytics.Track(exp.Message, GetType().Name + " Funzione IsPasswordExpired", exp.StackTrace, AnalyticsLevels.Errore);
            }
            return false;
        }

        protected void HandleTokenValidityMessage(bool needLogout, string message)
        {
            ShowLoginErrorMessage(needLogout, message);
        }

        /// <summary>
        /// The first flag means the expired-password dialog was already confirmed, so logout clears
        /// the password at once. If the password is close to expiry and the user has not been
        /// warned, a three-way dialog offers changing the password, logging out or cancelling. If
        /// the user was already warned, a yes/no confirmation appears. Otherwise the logout keeps
        /// the stored password.
        /// </summary>
        public void TryLogout(bool isPswExipredMessageShowed = false, bool isPswExipreSoonMessageShowed = false)
        {
            if (!isPswExipredMessageShowed)
            {
                if (AppManager.Instance.JustUserPreferences.PasswordInScadenza && !isPswExipreSoonMessageShowed)
                {
                    OnDefaultMessageThreeAction?.Invoke(
                        AppResources.JustViewModelBase_Attenzione,
                        AppResources.JustViewModelBase_LogoutPasswordInScadenza,
                        AppResources.JustViewModelBase_CambiaPassword,
                        AppResources.JustViewModelBase_Logout,
                        AppResources.JustViewModelBase_Annulla,
                        () =>
                        {
                            GoToChangePasswordPage();
                        },
                        () =>
                        {
                            Logout(true);
                        });
                }
                else if (isPswExipreSoonMessageShowed)
                {
                    OnDefaultMessage?.Invoke(
                    AppResources.JustViewModelBase_Attenzione,
                    AppResources.JustViewModelBase_LogoutPasswordInScadenzaUserGiaAvvisato,
                    AppResources.JustViewModelBase_Yes,
                    AppResources.JustViewModelBase_No,
                    () =>
                    {
                        Logout(true);
                    });
                }
                else
                {
                    Logout(false);
                }
            }
            else
            {
                Logout(true);
            }
        }

        /// <summary>
        /// Clears state before telling the view, so the view's logout handler sees isLogged false.
        /// </summary>
        public void Logout(bool resetPassword = false)
        {
            ResetPrefs(resetPassword);
            OnLogoutInvoke?.Invoke();
        }

        public void ResetPrefs(bool resetPassword = false)
        {
            // DateTime.MinValue.Millisecond is 0, so both timestamps become 0 and the next
            // elapsed-time comparison treats them as long ago.
            AppManager.Instance.JustUserPreferences.AppGoInBackgroundTime = DateTime.MinValue.Millisecond;
            AppManager.Instance.JustUserPreferences.LastLoginTime = DateTime.MinValue.Millisecond;
            StaticConf.isLogged = false;
            StaticConf.isLoginSkipped = false;
            if (resetPassword)
            {
                AppManager.Instance.JustUserPreferences.Password = string.Empty;
            }
        }

        /// <summary>
        /// Does nothing unless logged in. The "already warned about expiry" flag is cleared once
        /// more than ExpiresIn milliseconds have passed since the last warning. With needLogout,
        /// the message text selects a logout dialog. Without it, a connection-issue alert or the
        /// password-expiring dialog may appear.
        /// </summary>
        public void ShowLoginErrorMessage(bool needLogout = false, string message = null)
        {
            if (StaticConf.isLogged)
            {
                double millisFromLastExpiredMessage = (DateTime.Now - DateTime.MinValue).TotalMilliseconds - AppManager.Instance.JustUserPreferences.PasswordExpiredMessageTimer;
                if (millisFromLastExpiredMessage > AppManager.Instance.JustUserPreferences.ExpiresIn)
                {
                    StaticConf.isPasswordExpiredMessageShowed = false;
                }

                if (needLogout)
                {
                    // A null message goes into the string.Equals comparisons without throwing. The
                    // Contains branch checks for null first because Contains would throw on it.
                    if (string.Equals(message, "password_expired"))
                    {
                        OnDefaultMessage?.Invoke(
                            AppResources.JustViewModelBase_Attenzione,
                            AppResources.JustViewModelBase_PasswordExpired,
                            AppResources.JustViewModelBase_OK,
                            null,
                            () =>
                            {
                                TryLogout(true);
                            });
                    }
                    else if (!string.IsNullOrEmpty(message) && string.Equals(message, AppResources.JustViewModelBase_LoginCredentialError))
                    {
                        OnDefaultMessage?.Invoke(
                            AppResources.JustViewModelBase_Attenzione,
                            message,
                            AppResources.JustViewModelBase_Logout,
                            null,
                            () =>
                            {
                                Logout(true);
                            });
                    }
                    else if (!string.IsNullOrEmpty(message) && message.Contains("Password o nome utente errato."))
                    {
                        OnDefaultMessage?.Invoke(
                            AppResources.JustViewModelBase_Attenzione,
                            message + " " + AppResources.JustViewModelBase_PasswordAlreadyChanged,
                            AppResources.JustViewModelBase_Logout,
                            null,
                            () =>
                            {
                                Logout(true);
                            });
                    }
                }
                else
                {
                    if (string.Equals(message, AppResources.JustViewModelBase_ConnectionIssues))
                    {
                        OnAlertMessage?.Invoke(
                            AppResources.JustViewModelBase_Attenzione,
                            AppResources.JustViewModelBase_ConnectionIssues,
                            LanguageKeys.MessageType.Error);
                    }
                    else
                    {
                        // The three-action dialog is shown only if the view assigned
                        // OnDefaultMessageThreeAction. Otherwise the warning is skipped, and it is
                        // not marked as shown.
                        if (AppManager.Instance.JustUserPreferences != null && AppManager.Instance.JustUserPreferences.PasswordInScadenza && !StaticConf.isPasswordExpiredMessageShowed && OnDefaultMessageThreeAction != null)
                        {
                            OnDefaultMessageThreeAction?.Invoke(
                                AppResources.JustViewModelBase_Attenzione,
                                AppResources.JustViewModelBase_PasswordExpireSoon,
                                AppResources.JustViewModelBase_PasswordGiaCambiata,
                                AppResources.JustViewModelBase_CambiaPassword,
                                AppResources.JustViewModelBase_Annulla,
                            () =>
                            {
                                // All three buttons, including cancel, mark the warning as shown
                                // and timestamp it. That keeps it quiet until ExpiresIn has
                                // passed.
                                SetPasswordInScadenzaMessageShowed();
                                TryLogout(false, true);
                            },
                            () =>
                            {
                                SetPasswordInScadenzaMessageShowed();
                                GoToChangePasswordPage();
                            },
                            () =>
                            {
                                SetPasswordInScadenzaMessageShowed();
                            });
                        }
                    }
                }
            }
        }

        private void SetPasswordInScadenzaMessageShowed()
        {
            StaticConf.isPasswordExpiredMessageShowed = true;
            AppManager.Instance.JustUserPreferences.PasswordExpiredMessageTimer = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
        }

        /// <summary>
        /// A timer starts only when it is 0, so the time when pending data was first found is kept
        /// over later checks. IsThereSomeToSync resets it to 0 once nothing is pending.
        /// </summary>
        private void startTimerDateLastSync(bool checkOtherTables, bool checkV2Tables)
        {
            if (checkOtherTables)
            {
                if (AppManager.Instance.JustUserPreferences.DateLastSyncTimer == 0)
                {
                    AppManager.Instance.JustUserPreferences.DateLastSyncTimer = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                }
            }
            if (checkV2Tables)
            {
                if (AppManager.Instance.JustUserPreferences.DateLastV2SyncTimer == 0)
                {
                    AppManager.Instance.JustUserPreferences.DateLastV2SyncTimer = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
                }
            }


        }

        /// <summary>
        /// The warning is re-armed only when all three values are older than 24 hours (86,400,000
        /// ms): pending other tables, pending V2 tables, and the last time it was shown. A timer
        /// still at 0 counts as very old, so a group with nothing pending does not block re-arming.
        /// </summary>
        private void ShowDateLastSyncMessage()
        {
            if (GetType() != typeof(LoginViewModel) && GetType() != typeof(MenuViewModel) && StaticConf.isLogged)
            {
                double millisFromLastSyncMessage = (DateTime.Now - DateTime.MinValue).TotalMilliseconds - AppManager.Instance.JustUserPreferences.DateLastSyncTimer;
                double millisFromLastSyncV2Message = (DateTime.Now - DateTime.MinValue).TotalMilliseconds - AppManager.Instance.JustUserPreferences.DateLastV2SyncTimer;
                double millisFromLastSyncPortServer = (DateTime.Now - DateTime.MinValue).TotalMilliseconds - AppManager.Instance.JustUserPreferences.DateLastSyncShowWarning;
                if (millisFromLastSyncMessage > (1000 * 60 * 60 * 24)) // 24 ore
                {
                    if (millisFromLastSyncV2Message > (1000 * 60 * 60 * 24)) // 24 ore
                    {
                        if (millisFromLastSyncPortServer > (1000 * 60 * 60 * 24)) // 24 ore
                        {
                            StaticConf.isDateLastSyncMessageShowed = false;
                        }
                    }
                }
                // The warning stays silent during the first sync after installation, while
                // syncForFirstLogin is set.
                if (!StaticConf.isDateLastSyncMessageShowed && !StaticConf.syncForFirstLogin)
                {
                    OnDefaultMessage?.Invoke(
                        AppResources.JustViewModelBase_Attenzione,
                        AppResources.JustViewModelBase_DateLastSyncMessage,
                        AppResources.JustViewModelBase_OK,
                        null,
                        () =>
                        {
                            SetDateLastSyncMessageShowed();
                        });
                }
            }
        }

        private void SetDateLastSyncMessageShowed()
        {
            StaticConf.isDateLastSyncMessageShowed = true;
            AppManager.Instance.JustUserPreferences.DateLastSyncShowWarning = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
        }

        #endregion

        #region Cloud API

        /// <summary>
        /// The result tuple is read by position. A non-empty Item1 is an error text, shown as an
        /// alert. With no error, Item2 false marks the app unsupported, and Item3 is passed as the
        /// logout request. Otherwise Item4 alone triggers a token refresh without the unsupported
        /// notice. Item4 only counts when the user is logged in.
        /// </summary>
        protected async Task RequestVersionAppSupported(bool progressbarMessage = false)
        {
            AppManager.Instance.WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAPI);
            var requestResponse = await AttachLoading(() => AppManager.Instance.WebApiHelper.GetVersioneAppSupportata(progressbarMessage));

            if (!string.IsNullOrEmpty(requestResponse.Item1))
            {
                OnAlertMessage?.Invoke(
                    AppResources.JustViewModelBase_Attenzione,
                    $"{requestResponse.Item1}",
                    LanguageKeys.MessageType.Error);
            }
            else
            {
                if (requestResponse.Item2 == false)
                {
                    HandleAppNotSupportedRequest(requestResponse.Item3, StaticConf.isLogged ? requestResponse.Item4 : false);
                }
                else if (requestResponse.Item4)
                {
                    HandleAppNotSupportedRequest(false, StaticConf.isLogged ? requestResponse.Item4 : false, false);
                }
            }
        }
        #endregion

        /// <summary>
        /// Syncs the context and other table groups but not V2. The loader is shown, and the upload
        /// progress bar only appears if asked for.
        /// </summary>
        public void SyncPrevData(bool progressBarEnabled = false)
        {
            SyncData(progressBarEnabled, true, true, false);
        }
        
        /// <summary>
        /// Syncs only the V2 tables. showLoader=false lets a caller run this without the loading
        /// overlay.
        /// </summary>
        public void SyncV2Data(bool progressBarEnabled = false, bool showLoader = true)
        {
            SyncData(progressBarEnabled, false, false, true, showLoader);
        }

        /// <summary>
        /// An async void method, so callers cannot await it. An unsupported app stops it before any
        /// sync: the view is notified and the token refreshed. After SyncAll the view is refreshed.
        /// Only a sync that reports completion leads to a fire-and-forget pending-data check for
        /// the table groups just synced.
        /// </summary>
        public async void SyncData(bool progressBarEnabled, bool _syncContextTables, bool _syncOtherTables, bool _syncV2Tables, bool showLoader = true)
        {
            bool isSyncComplate = false;

            if (IsAppNotSupported())
            {
                HandleAppNotSupportedRequest(false, true, true);
                return;
            }

            if (showLoader)
            {
                isSyncComplate = await AttachLoading(() => AppManager.Instance.SyncAllData.SyncAll(progressBarEnabled, _syncContextTables, _syncOtherTables, _syncV2Tables));
            }
            else
            {
                isSyncComplate = await AppManager.Instance.SyncAllData.SyncAll(progressBarEnabled, _syncContextTables, _syncOtherTables, _syncV2Tables);
            }
            _avoidCheckSync = true;
            OnUIUpdate?.Invoke();
            _avoidCheckSync = false;

            if (isSyncComplate)
            {
                // The context flag is not passed on, so a SyncPrevData run checks other tables
                // only, and a SyncV2Data run checks V2 only.
                _ = IsThereSomeToSync(_syncOtherTables, _syncV2Tables);
            }
        }


        /// <summary>
        /// Asks the sync engine for a pending-item count. A positive count tells the view sync is
        /// needed, starts the age timers for the checked groups and may show the stale-sync
        /// warning. Zero clears those timers.
        /// </summary>
        protected async Task IsThereSomeToSync(bool checkOtherTables = true, bool checkV2Tables = true)
        {
            if (_avoidCheckSync == false)
            {
                int syncResult = await AppManager.Instance.SyncAllData.IsThereSomeToSync(checkOtherTables, checkV2Tables);
                if (syncResult > 0)
                {
                    OnAppNeedToSync?.Invoke(true);
                    startTimerDateLastSync(checkOtherTables, checkV2Tables);
                    ShowDateLastSyncMessage();
                }
                else
                {
                    OnAppNeedToSync?.Invoke(false);
                    if (checkOtherTables)
                    {
                        AppManager.Instance.JustUserPreferences.DateLastSyncTimer = 0;
                    }
                    if (checkV2Tables)
                    {
                        AppManager.Instance.JustUserPreferences.DateLastV2SyncTimer = 0;
                    }
                }
            }
        }

        private void HandleSyncMessageRecived(string title, string message, LanguageKeys.MessageType messageType, TimeSpan duration)
        {
            OnAlertMessage?.Invoke(title, message, messageType, duration);
        }

        private void HandleProgressBarStart(string message, int? maxValue)
        {
            OnUploadProgressStart?.Invoke(message, maxValue);
        }

        private void HandleProgressBarUpdate(string message, int? progress)
        {
            OnUploadProgressUpdate?.Invoke(message, progress);
        }

        private void HandleProgressBarEnd()
        {
            OnUploadProgressEnd?.Invoke();
        }

        /// <summary>
        /// The default arguments match the unsupported case. Refreshing the token is independent of
        /// the notice: RequestVersionAppSupported calls it with isNotSupported false just to
        /// refresh.
        /// </summary>
        private void HandleAppNotSupportedRequest(bool needToLogout = false, bool needToRefreshToken = false, bool isNotSupported = true)
        {
            if (isNotSupported)
            {
                OnAppNotSupportedRequest?.Invoke(needToLogout);
            }
            if (needToRefreshToken)
            {
                AppManager.Instance.WebApiHelper.RefreshToken();
            }
        }

        #region Pages

        /// <summary>
        /// Builds the password-change parameters from explicit credentials. The third argument is
        /// passed as true here and in the overload below.
        /// </summary>
        public void GoToChangePasswordPage(string username, string password)
        {
            var parameters = new ChangePasswordViewModel.Param(username, password, true);
            ShowViewModel<ChangePasswordViewModel, ChangePasswordViewModel.Param>(parameters);
        }

        /// <summary>
        /// Takes the current HTTP credentials from the sync properties. The same values go into a
        /// bundle that is written, and into the navigation parameters.
        /// </summary>
        public void GoToChangePasswordPage()
        {
            MvxBundle bundle = new MvxBundle();

            bundle.Data.Add("Username", AppManager.Instance.SyncPropertiesJust.HTTPUser);
            bundle.Data.Add("OldPassword", AppManager.Instance.SyncPropertiesJust.HTTPPassword);
            bundle.Write(true);

            var parameters = new ChangePasswordViewModel.Param(AppManager.Instance.SyncPropertiesJust.HTTPUser, AppManager.Instance.SyncPropertiesJust.HTTPPassword, true);
            ShowViewModel<ChangePasswordViewModel, ChangePasswordViewModel.Param>(parameters);
        }

        public void GoToClienteDetailPage(Guid clienteId)
        {
            var parameters = new ClienteDetailViewModel.Param(clienteId);
            ShowViewModel<ClienteDetailViewModel, ClienteDetailViewModel.Param>(parameters);
        }

        public void GoToClientiMapPage()
        {
            ShowViewModel<ClientiMapViewModel>();
        }

        /// <summary>
        /// Opens the shared client chooser configured as a client list. A tap opens the detail
        /// page, the list loads at once, and the toolbar menu and floating button are shown.
        /// </summary>
        public void GoToClientiPage()
        {
            var parameters = new ChooseClienteViewModel.Param(AppResources.JustViewModelBase_Clienti, "", "", "Cerca cliente, telefono, email");
            parameters.ClickEvent = ChooseClienteViewModel.ClickEventEnum.GotoDetail;
            parameters.ShowToolbarMenu = true;
            parameters.PreloadList = true;
            parameters.DrawFabButton = true;
            ShowViewModel<ChooseClienteViewModel, ChooseClienteViewModel.Param>(parameters);
        }


        public void GoToParties()
        {
            var parameter = new PartiesViewModel.Param(false);
            ShowViewModel<PartiesViewModel, PartiesViewModel.Param>(parameter);
        }
        public void GoToAppuntamentiPage()
        {
            ShowViewModel<CalendarViewModel>();
        }

        public void GoToNotificationListPage()
        {
            ShowViewModel<NotificationListViewModel>();
        }

        public void GoToMainPage()
        {
            ShowViewModel<MainViewModel>();
        }

        public void GoToProfilePage()
        {
            ShowViewModel<ProfileViewModel>();
        }

        public void GoToStatisticsPage()
        {
            ShowViewModel<StatisticsViewModel>();
        }

        public void GoToIndividuazioniPage()
        {
            ShowViewModel<IndividuazioniViewModel>();
        }

        public void GoToIMieiDocumentiPage()
        {
            ShowViewModel<MieiDocumentiViewModel>();
        }

        public void GoToDigitalCardPage()
        {
            ShowViewModel<DigitalCardViewModel>();
        }

        /// <summary>
        /// Survey administrators get the admin screen instead of the regular survey screen. The
        /// early return keeps both from opening.
        /// </summary>
        public void GoToSurveyPage()
        {
            if (AppManager.Instance.SyncPropertiesJust.UserRoles.IsInRole(RoleKey.SURVEY_ADMIN))
            {
                ShowViewModel<SurveyAdminViewModel>();
                return;
            }
            ShowViewModel<SurveyViewModel>();
        }

        public void GoToNavIncaricatePage()
        {
            ShowViewModel<NavIncaricateViewModel>();
        }

        public void GoToMeetingPage()
        {
            ShowViewModel<MeetingViewModel>();
        }

        public void GoToCareNature()
        {
            ShowViewModel<CureNatureViewModel>();
        }

        public void GoToDeleteAccount()
        {
            ShowViewModel<DeleteAccountViewModel>();
        }

        public void GoToInfoProductsPage()
        {
            ShowViewModel<InfoProductsViewModel>();
        }

        /// <summary>
        /// Virtual, so a derived screen can open orders another way. The base filters by the
        /// current CodIncaricata from the sync properties.
        /// </summary>
        public virtual void GoToOrdersPage()
        {
            var parameter = new OrdersViewModel.Param(AppManager.Instance.SyncPropertiesJust.CodIncaricata);
            ShowViewModel<OrdersViewModel, OrdersViewModel.Param>(parameter);
        }

        public void GoToConfirmOrdersPage()
        {
            ShowViewModel<ConfermaOrdiniViewModel>();
        }

        public void GoToTrattePage()
        {
            var parameter = new TratteListViewModel.Param();
            ShowViewModel<TratteListViewModel, TratteSaveViewModel.ParamSave>(parameter);
        }

        /// <summary>
        /// With manageBackHome, a DidClose handler is attached before navigating, so the
        /// week-closing screen's BackHome and SaveOrderDone flow back here when it closes.
        /// </summary>
        public void GoToOrderInc(bool manageBackHome, string codAzi = null, string codInc = null, string codWeek = null, bool fromConfirm = false)
        {
            if (manageBackHome)
                AttachCloseWeekBackHome();
            var parameter = new ChiusuraSettimanaViewModel.Param(0, 0, 0, null, codWeek, false, codAzi, codInc, fromConfirm);
            ShowViewModel<ChiusuraSettimanaViewModel, ChiusuraSettimanaViewModel.Param>(parameter);
        }

        /// <summary>
        /// The handler is attached to the navigation service shared through the IoC container, not
        /// to a single screen. It stays attached until OnCloseWeekBackToHome removes it.
        /// </summary>
        protected void AttachCloseWeekBackHome()
        {
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().DidClose += OnCloseWeekBackToHome;
        }

        protected void DeattachCloseWeekBackHome()
        {
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().DidClose -= OnCloseWeekBackToHome;
        }

        /// <summary>
        /// One-shot: it detaches on the first DidClose event of any view model. The flags are
        /// copied only when that close was not cancelled and came from ChiusuraSettimanaViewModel.
        /// </summary>
        protected void OnCloseWeekBackToHome(object sender, MvvmCross.Navigation.EventArguments.IMvxNavigateEventArgs e)
        {
            DeattachCloseWeekBackHome();

            if (e.Mode == MvvmCross.Navigation.EventArguments.NavigationMode.Close
                    && e.Cancel == false
                    && e.ViewModel is ChiusuraSettimanaViewModel
            )
            {
                ManageCloseWeekAction((JustViewModelBase)e.ViewModel);
            }
        }

        /// <summary>
        /// BackHome only moves from false to true here. A closed screen reporting false leaves this
        /// instance's value unchanged. SaveOrderDone is always copied.
        /// </summary>
        private void ManageCloseWeekAction(JustViewModelBase viewModel)
        {
            if (viewModel.BackHome)
            {
                SetBackHome(true);
            }
            SetOrderSaved(viewModel.SaveOrderDone);
        }

        /// <summary>
        /// Stays attached until a PartiesViewModel closes without being cancelled. On every
        /// DidClose it copies the closed view model's flags through a cast to JustViewModelBase.
        /// </summary>
        private void OnCloseOrderAfterBackToHome(object sender, MvvmCross.Navigation.EventArguments.IMvxNavigateEventArgs e)
        {
            if (e.Mode == MvvmCross.Navigation.EventArguments.NavigationMode.Close
                    && e.Cancel == false
                    && e.ViewModel is PartiesViewModel
            )
            {
                DeattachCloseOrderAfterBackHome();
            }
            ManageCloseWeekAction((JustViewModelBase)e.ViewModel);
        }

        protected void AttachCloseOrderAfterBackHome()
        {
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().DidClose += OnCloseOrderAfterBackToHome;
        }

        protected void DeattachCloseOrderAfterBackHome()
        {
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().DidClose -= OnCloseOrderAfterBackToHome;
        }

        /// <summary>
        /// Loads the current week's parties. If there are any, the parties list opens in selection
        /// mode with them. If there are none, it goes straight to the week-closing screen with the
        /// same manageBackHome choice.
        /// </summary>
        public void GoToNewOrder(bool manageBackHome = true)
        {
            var ordersManager = new OrdersManager();
            ordersManager.LoadCurrentWeekParties(2);
            if (ordersManager.PartiesNumber > 0)
            {
                if (manageBackHome)
                    AttachCloseOrderAfterBackHome();

                var parameter = new PartiesViewModel.Param(true, ordersManager.CurrentWeekParties);
                ShowViewModel<PartiesViewModel, PartiesViewModel.Param>(parameter);
            }
            else
            {
                GoToOrderInc(manageBackHome);
            }
        }

        /// <summary>
        /// Opens the week-closing screen with an empty party list and its sixth parameter set to
        /// true, with no week code.
        /// </summary>
        public void GoToOrderProgram(bool manageBackHome = true)
        {
            if (manageBackHome)
                AttachCloseWeekBackHome();
            List<Guid> partiesToClose = new List<Guid>();
            var parameter = new ChiusuraSettimanaViewModel.Param(0, 0, 0, partiesToClose, null, true);
            ShowViewModel<ChiusuraSettimanaViewModel, ChiusuraSettimanaViewModel.Param>(parameter);
        }

        #endregion


        #region Methods

        /// <summary>
        /// Looks up the cloud URL on a background thread from the stored company, CodIncaricata and
        /// level, then opens it in the external browser on the main thread. An exception from the
        /// lookup ends the task with no message. An empty URL opens nothing.
        /// </summary>
        private void OpenUrlFromApi()
        {
            Task.Run(() =>
            {
                try
                {
                    var url = AppManager.Instance.WebApiHelper.CloudApiUrl(AppManager.Instance?.JustUserPreferences?.CodAzienda, AppManager.Instance?.JustUserPreferences?.CodIncaricata, AppManager.Instance?.JustUserPreferences?.Livello);
                    if (!string.IsNullOrEmpty(url))
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            Browser.OpenAsync(url, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.External);
                        });

                    }
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// The same lookup as OpenUrlFromApi, run on the calling thread. CheckCloudUrlAsync uses it
        /// to hand the URL to the view instead of opening it.
        /// </summary>
        private string GetCloudApiUrl()
        {
            return AppManager.Instance.WebApiHelper.CloudApiUrl(AppManager.Instance?.JustUserPreferences?.CodAzienda, AppManager.Instance?.JustUserPreferences?.CodIncaricata, AppManager.Instance?.JustUserPreferences?.Livello);
        }

        #endregion

    }
}
