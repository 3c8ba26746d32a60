/*
 * Implements IDataStore for meetings by calling the server through the injected IWebApiHelper,
 * with no local storage or cache. Add, list, single read and update each first point the helper at
 * the ServerAppAPI service and then delegate to one helper call. Listing and reading one meeting
 * share GetMeeting: a null argument fetches the list, an id fetches the matching result.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
    public class DataStoreMeeting : IDataStore<Meeting>
    {


        public IWebApiHelper WebApiHelper { get; }

        public DataStoreMeeting(IWebApiHelper webApiHelper)
        {
            WebApiHelper = webApiHelper;
        }

        /// <summary>
        /// Re-run at the start of every server call rather than once in the constructor, so each
        /// request targets ServerAppAPI even if the shared helper was initialised for another
        /// service in between.
        /// </summary>
        public void InitWebApiHelper()
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI);
        }

        public async Task<bool> AddItemAsync(Meeting item)
        {
            InitWebApiHelper();

            return await WebApiHelper.PostMeeting(item);
        }

        public Task<int> Count()
        {
            throw new NotImplementedException();
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// take, skip and forceRefresh are not used; the whole list comes back from a single
        /// GetMeeting(null) call.
        /// </summary>
        public async Task<IEnumerable<Meeting>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            InitWebApiHelper();

            return await WebApiHelper.GetMeeting(null);
        }



        public Task<IEnumerable<Meeting>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The meeting's own ID is sent as the key, so it must already hold the server id of the
        /// record to update.
        /// </summary>
        public async Task<bool> UpdateItemAsync(Meeting item)
        {

            InitWebApiHelper();

            return await WebApiHelper.PutMeeting(item.ID, item);

        }

        public Task<bool> UpdateItemsAsync(IEnumerable<Meeting> items)
        {

            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the first element of the server result for the id, or null when the helper
        /// returns null or an empty result.
        /// </summary>
        public async Task<Meeting?> GetItemAsync(string id)
        {
            // read from server
            InitWebApiHelper();

            // GetMeeting is called with the id here and with null for the full list, so the helper
            // decides what the argument selects.
            var data = await WebApiHelper.GetMeeting(id);

            if (data != null && data.Any())
            {
                // Index 0 is read only when the result holds at least one element.
                return data[0];
            }
            else
            {
                return null;
            }
        }

        public Task<IEnumerable<Meeting>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task<int> Count(string parentID)
        {
            throw new NotImplementedException();
        }
    }
}
