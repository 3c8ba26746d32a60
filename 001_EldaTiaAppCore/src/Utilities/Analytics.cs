/*
 * Sends error and diagnostic events to a remote analytics service, and no failure ever reaches the
 * caller. Track awaits TrackToAnalytics and swallows whatever it throws. TrackToAnalytics resolves
 * the device information service from the MvvmCross container and fills a request model with the
 * message plus device, culture and app details. It then posts the model through a tracker built
 * for that one call.
 */
using System;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using AnalyticsTrack.SDK.Class;
using AnalyticsTrack.SDK.Enums;
using AnalyticsTrack.SDK.Model;
using MvvmCross;

namespace EldaTia.App.Core.Utilities
{
    public class Analytics
    {
        /// <summary>
        /// Declared async void, so callers cannot await it. It returns at the first await, and any
        /// failure while building or sending the event ends in the empty catch.
        /// </summary>
        public static async void Track(string message, string source, string stackTrace, AnalyticsLevels level = AnalyticsLevels.Error)
        {
            try
            {
                await TrackToAnalytics(message, source, stackTrace, level);
            }
            catch (Exception)
            {

            }
        }

        static async System.Threading.Tasks.Task<Boolean> TrackToAnalytics(string message, string source, string stackTrace, AnalyticsLevels level)
        {
            IDeviceInformationService deviceInformationService = Mvx.IoCProvider.Resolve<IDeviceInformationService>();
            AnalyticsApiRequestModel Model = new AnalyticsApiRequestModel
            {
                Application = "AppEldaTia",
                Date = DateTime.Now,
                Level = level.ToString(),
                Message = message,
                Source = source,
                StackTrace = stackTrace,
                Platform = deviceInformationService.Platform.ToString(),
                ApplicationVersion = deviceInformationService.AppVersion,
                DeviceID = deviceInformationService.Token,
                DeviceManifacturer = deviceInformationService.Manufacturer,
                DeviceModel = deviceInformationService.Model,
                DeviceType = deviceInformationService.Type.ToString(),
                Language = System.Threading.Thread.CurrentThread.CurrentCulture?.Name,
                Country = new System.Globalization.RegionInfo(System.Threading.Thread.CurrentThread.CurrentCulture?.Name)?.DisplayName
            };

            // The endpoint is the configured route with "analytics" appended directly, so the
            // route must carry its own trailing separator.
            AnalyticsApiTracker analyticsTracker = new AnalyticsApiTracker("YOUR_ANALYTICS_APP_ID", StaticConf.SyncServiceNames.ServerAnalyticsAPIRoute + "analytics");

            return await analyticsTracker.Track(Model);                        
        }
    }
}
