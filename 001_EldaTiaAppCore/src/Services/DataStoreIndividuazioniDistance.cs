/*
 * Fetches IndividuazioniAssign records linked to a parent id through the IWebApiHelper supplied at
 * construction. Its one call passes the id on as a string and uses the helper without calling Init
 * first.
 */
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Services
{
    public class DataStoreIndividuazioniDistance : IDataStore<IndividuazioniAssign>
    {
        public DataStoreIndividuazioniDistance(IWebApiHelper webApiHelper)
        {
            WebApiHelper = webApiHelper;
        }

        /// <summary>
        /// Set once in the constructor and read-only afterwards, so the store always talks through
        /// the same helper instance.
        /// </summary>
        public IWebApiHelper WebApiHelper { get; }

        public Task<bool> AddItemAsync(IndividuazioniAssign item)
        {
            throw new NotImplementedException();
        }

        public Task<int> Count()
        {
            throw new NotImplementedException();
        }

        public Task<int> Count(string parentID)
        {
            throw new NotImplementedException();
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<IndividuazioniAssign> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<IndividuazioniAssign>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// forceRefresh is accepted but not used, so every call goes to the helper. The parent id
        /// is not parsed or checked here, unlike the customer product store, which converts it to a
        /// Guid.
        /// </summary>
        public async Task<IEnumerable<IndividuazioniAssign>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false)
        {
            // The helper's result is awaited and returned as is, with no filtering or paging here.
            return await WebApiHelper.GetIndividuazioniAG(parentID);
        }

        public Task<IEnumerable<IndividuazioniAssign>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItemAsync(IndividuazioniAssign item)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItemsAsync(IEnumerable<IndividuazioniAssign> items)
        {
            throw new NotImplementedException();
        }
    }
}
