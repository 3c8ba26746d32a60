/*
 * Reads and updates Individuazioni records through the IWebApiHelper given at construction.
 * Listing and single lookup share one helper call, told apart by the id argument. The update
 * re-initializes the helper for the ServerAppAPI service before sending.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Services
{
    public class DataStoreIndividuazioni : IDataStore<Individuazioni>
    {
        public DataStoreIndividuazioni(IWebApiHelper webApiHelper)
        {
            WebApiHelper = webApiHelper;
        }

        public IWebApiHelper WebApiHelper { get; }

        public Task<bool> AddItemAsync(Individuazioni item)
        {
            throw new NotImplementedException();
        }

        public async Task<int> Count()
        {
            // The total is asked of the server directly rather than counted from a fetched list.
            return await WebApiHelper.GetCountIndividuazioniToManage();
        }

        public Task<int> Count(string parentID)
        {
            throw new NotImplementedException();
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public async Task<Individuazioni> GetItemAsync(string id)
        {
            // Asks for at most one record matching the id, with take 1 and skip 0.
            List<Models.Individuazioni> items = await WebApiHelper.GetIndividuazioni(id, 1, 0);
            // Any result other than exactly one item, including an empty list, yields null.
            if (items.Count == 1)
            {
                return items[0];
            }
            return null;
        }
        public async Task<IEnumerable<Individuazioni>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            // Passing null where GetItemAsync passes an id makes this the listing call. Take and
            // skip pass through for paging, and forceRefresh is not used.
            return await WebApiHelper.GetIndividuazioni(null,  take, skip);
        }

        public Task<IEnumerable<Individuazioni>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<Individuazioni>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> UpdateItemAsync(Individuazioni item)
        {
            // Init runs before the PUT so the helper targets ServerAppAPI; the reads above do not
            // call it.
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI, null);
            return await WebApiHelper.PutIndividuazioni(item.ID, item);
        }

        public Task<bool> UpdateItemsAsync(IEnumerable<Individuazioni> items)
        {
            throw new NotImplementedException();
        }
    }
}
