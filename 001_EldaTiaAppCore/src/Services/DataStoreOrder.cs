/*
 * Implements the read side of IDataStore for orders that belong to a parent through the injected
 * IWebApiHelper. Count(parentID) and the paged GetItemsAsyncFromReferenceID delegate straight to
 * the helper. Neither calls Init on the helper, so it must already be set for the right service
 * before either runs.
 */
#nullable enable
using EldaTia.App.Core.Services;
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Collections.Generic;
using MvvmCross;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Schema.Generation;
using static SQLite.TableMapping;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using System.Runtime;
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Core.Services
{
    public class DataStoreOrder : IDataStore<Order>
    {
        public IWebApiHelper WebApiHelper { get; }

        public DataStoreOrder(IWebApiHelper webApiHelper)
        {
            WebApiHelper = webApiHelper;
        }

        public Task<bool> AddItemAsync(Order item)
        {
            throw new NotImplementedException();
        }

        public Task<int> Count()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The count is computed on the server for the given parent; a caller can use it with take
        /// and skip to page the list.
        /// </summary>
        public async Task<int> Count(string parentID)
        {
            return await WebApiHelper.GetOrdersCountAsync(parentID);
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<Order> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Order>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Order>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// take and skip are passed through unchanged for server-side paging, for example take 20
        /// and skip 40 for the third page of twenty; forceRefresh is ignored.
        /// </summary>
        public async Task<IEnumerable<Order>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false)
        {
            return await WebApiHelper.GetOrdersItemsAsync(parentID, take, skip);
        }

        public Task<bool> UpdateItemAsync(Order item)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItemsAsync(IEnumerable<Order> items)
        {
            throw new NotImplementedException();
        }
    }
}
