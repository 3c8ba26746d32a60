/*
 * Gives view models device location. It requests when-in-use permission, then asks LocationManager
 * for the current position, and returns null if permission is not granted. Activate attaches
 * handlers to LocationManager's success and failure events, and Dispose detaches them. Success
 * stores CurrentLocation and raises OnLocationSuccess. Failure ends loading, shows an alert, logs
 * to analytics and raises OnLocationFailed. The generic subclass adds typed parameters, taken
 * either from Prepare or from the JSON "parameter" entry of a navigation bundle.
 */
using Microsoft.Maui.Devices.Sensors;
using MvvmCross;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Localization;
using EldaTia.App.Core.Utilities;

namespace EldaTia.App.Core.ViewModels
{
    public class JustLocationViewModelBase : JustViewModelBase
    {
        public Action<IGpsServiceChecker> OnGpsServiceDisabled;
        public Location CurrentLocation { get; protected set; }

        public event EventHandler<Location> OnLocationSuccess;
        public event EventHandler<Exception> OnLocationFailed;

        public async Task<Location> GetCurrentLocationAsync()
        {
            var permStatus = await PermissionManager.CheckAndRequestPermission<Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();

            if(permStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
                return await LocationManager.GetCurrentLocation();
            
            return null;

        }

        /// <summary>
        /// A disabled GPS service only raises OnGpsServiceDisabled with the checker. The location
        /// request still runs afterward.
        /// </summary>
        public async Task<Location> GetCurrentLocationWithCheckGpsAsync()
        {
            var GpsServiceChecker = MvvmCross.Mvx.IoCProvider.Resolve<IGpsServiceChecker>();

            if(!GpsServiceChecker.IsEnabled)
            {
                OnGpsServiceDisabled?.Invoke(GpsServiceChecker);
            }

            return await GetCurrentLocationAsync();
        }

        public override void Activate()
        {
            base.Activate();

            AttachLocationEvents();
        }

        public override void Dispose()
        {
            // Detaches before base disposal, so LocationManager stops calling into this instance.
            DetachLocationEvents();

            base.Dispose();
        }


        private void AttachLocationEvents()
        {
            LocationManager.OnLocationSuccess += DoLocationSuccess;
            LocationManager.OnLocationFailed += DoLocationFailed;
        }

        private void DetachLocationEvents()
        {
            LocationManager.OnLocationSuccess -= DoLocationSuccess;
            LocationManager.OnLocationFailed -= DoLocationFailed;
        }



        protected virtual void DoLocationFailed(object sender, Exception e)
        {
            // Ends any loading indicator before the error alert, so the UI does not stay busy.
            OnLoadingEnd?.Invoke();

            OnAlertMessage?.Invoke(AppResources.GenericMultiFile_Error, AppResources.JustLocationViewModelBase_ErrorRetrievingPosition, LanguageKeys.MessageType.Error);

            // Wraps the full ToString text of e in the message sent to analytics.
            Exception ex = new Exception("Location_OnError " + e.ToString());
            Analytics.Track("Errore conversione posizione : " + ex.Message, "ModelUtilities --> Funzione Locator_PositionChanged", ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.Error);

            OnLocationFailed?.Invoke(this, e);
        }


        protected virtual void DoLocationSuccess(object sender, Location e)
        {

            // Stores the position before raising the event, so subscribers can read
            // CurrentLocation.
            CurrentLocation = e;

            OnLocationSuccess?.Invoke(this, e);
        }
    }

    public abstract class JustLocationViewModelBase<TParam> : JustLocationViewModelBase, IMvxViewModel<TParam> where TParam : VQMvxParams
    {

        public TParam Parameters;

        const string parameterKey = "parameter";

        public JustLocationViewModelBase() : base() { }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            // A bundle without the "parameter" key skips both base.InitFromBundle and Init, which
            // leaves Parameters unchanged.
            if (parameters.Data != null && parameters.Data.ContainsKey(parameterKey))
            {
                base.InitFromBundle(parameters);
                var serializer = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxJsonConverter>();
                var paramAsString = parameters.Data[parameterKey];
                // The bundle carries the parameter as a JSON string, which is turned back into
                // TParam with the resolved MvvmCross converter.
                var param = serializer.DeserializeObject<TParam>(paramAsString);
                Init(param);
            }
        }


        /// <summary>
        /// Subclasses override this to react to parameters. Both the bundle path and Prepare reach
        /// it.
        /// </summary>
        protected virtual void Init(TParam parameter)
        {
            this.Parameters = parameter;
        }

        public void Prepare(TParam parameter)
        {
            this.Parameters = parameter;
            // Parameters is already set when Init runs, so overrides can use either the argument
            // or the field.
            Init(parameter);
        }

        /// <summary>
        /// Finishes at once, with no extra asynchronous setup.
        /// </summary>
        public override Task Initialize()
        {
            return Task.FromResult(0);
        }
    }
}
