/*
 * Implements IDataStore for surveys over the injected IWebApiHelper. Every call that reaches the
 * server first initialises the helper for ServerAppAPI and then makes one helper call. GetSurveys
 * serves both the normal list and the admin list, told apart by a boolean flag, while PutSurvey
 * saves one survey and StartStopSurvey starts or stops one, driven by a request model.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Threading.Tasks;
using EldaTia.App.Core;
using EldaTia.App.Core.Services;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Maui.Devices.Sensors;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema.Generation;
using static SQLite.TableMapping;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Messages;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Config;

namespace EldaTia.App.Core.Services
{
    public class DataStoreSurvey : IDataStore<Survey>
    {


        public DataStoreSurvey(IWebApiHelper webApiHelper)
        {
            WebApiHelper = webApiHelper;
        }
        public IWebApiHelper WebApiHelper { get; }

        public Task<bool> AddItemAsync(Survey item)
        {
            throw new NotImplementedException();
        }

        public async Task<int> Count()
        {
            return await Task.FromException<int>(new NotImplementedException());
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public async Task<Survey> GetItemAsync(string id)
        {
            return await Task.FromException<Survey>(new NotImplementedException());
        }

        /// <summary>
        /// Passes true to GetSurveys to get the admin set; GetItemsAsync passes false to the same
        /// call.
        /// </summary>
        public async Task<IEnumerable<Survey>> GetAdminItemsAsync()
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);
            return await WebApiHelper.GetSurveys(true);
        }

        /// <summary>
        /// take, skip and forceRefresh are ignored; the full non-admin list comes back from one
        /// call.
        /// </summary>
        public async Task<IEnumerable<Survey>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);
            return await WebApiHelper.GetSurveys(false);
        }

        /// <summary>
        /// After initialising the helper it completes with null rather than an empty sequence, so
        /// callers must check for null before enumerating.
        /// </summary>
        public async Task<IEnumerable<Survey>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);

            return await Task.FromResult<IEnumerable<Survey>>(null);
        }



        /// <summary>
        /// The survey's own ID is sent as the key, so it must be the server id of the survey to
        /// update.
        /// </summary>
        public async Task<bool> UpdateItemAsync(Survey item)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);

            return await WebApiHelper.PutSurvey(item.ID, item);
        }
        public Task<bool> UpdateItemsAsync(IEnumerable<Survey> items)
        {
            throw new NotImplementedException();
        }




        /// <summary>
        /// One method serves both directions: is_start true starts the survey, false stops it, and
        /// the returned model carries the question state the server reports.
        /// </summary>
        public async Task<SurveyQuestionStateResponseModel> StartStopSurveyAsync(SurveyStartRequestModel start_request, bool is_start)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);
            return await WebApiHelper.StartStopSurvey(start_request, is_start);
        }

        public Task<IEnumerable<Survey>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task<int> Count(string parentID)
        {
            throw new NotImplementedException();
        }
    }
}
