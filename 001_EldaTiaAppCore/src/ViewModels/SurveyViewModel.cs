/*
 * Connects the survey participant screen to the SignalR survey server. The constructor builds a
 * SurveyClient carrying the app version, device id, device details and user name. Connect and
 * Disconnect run the client's calls on the thread pool.
 */
using System;
using System.Threading.Tasks;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.SignalR;
using EldaTia.App.Core.Models;
using Microsoft.Maui.Devices;

namespace EldaTia.App.Core.ViewModels
{
    /// <summary>
    /// ViewModels class for Survey Screen
    /// </summary>
    public class SurveyViewModel : JustViewModelBase
    {
        public SurveyClient SurveyClient { get; }
        public SurveyViewModel() : base()
        {
            SurveyClient = new SurveyClient(StaticConf.SyncServiceNames.ServerSignalR, new SurveyClientInfoModel()
            {
                AppVersion = AppManager.Instance.JustUserPreferences.CurrentAppVersion,
                DeviceID = AppManager.Instance.SyncPropertiesJust.DeviceIDServer,
                DeviceIdiom = DeviceInfo.Idiom.ToString(),
                DeviceManufacturer = DeviceInfo.Manufacturer,
                DeviceModel = DeviceInfo.Model,
                DevidePlatform = DeviceInfo.Platform.ToString(),
                DeviceVersion = DeviceInfo.VersionString,
                UserName = AppManager.Instance.JustUserPreferences.Username
            });
        }



        /// <summary>
        /// Connessione allo stream SignalR
        /// </summary>
        public void Connect()
        {
            // Runs in the background and returns at once; CheckSurvey runs only after the
            // connection await has completed.
            Task.Run(async () =>
            {
                await SurveyClient.Connect();
                await SurveyClient.CheckSurvey();
            });
        }
        public void Disconnect()
        {
            // Like Connect, this returns before the disconnect has run.
            Task.Run(() =>
            {
                SurveyClient.Disconnect();
            });
        }
    }
}
