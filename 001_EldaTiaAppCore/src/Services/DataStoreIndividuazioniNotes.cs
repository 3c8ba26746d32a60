/*
 * Adds, updates, deletes and lists notes for a parent id through the IWebApiHelper given at
 * construction. Each write first calls Init for the ServerAppAPI service and then sends its
 * request, while the listing call uses the helper as it was left.
 */
using EldaTia.App.Core.Config;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Services
{
    public class DataStoreIndividuazioniNotes : IDataStore<IndividuazioniNotes>
    {
        public DataStoreIndividuazioniNotes(IWebApiHelper webApiHelper)
        {
            WebApiHelper = webApiHelper;
        }

        public IWebApiHelper WebApiHelper { get; }

        public async Task<bool> AddItemAsync(IndividuazioniNotes item)
        {
            // Init runs before each write so the request targets ServerAppAPI, whatever the helper
            // was last initialized with.
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI, null);
            return await WebApiHelper.PostIndividuazioniNota(item);
        }

        public Task<int> Count()
        {
            throw new NotImplementedException();
        }

        public Task<int> Count(string parentID)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI, null);
            // Deletion sends only the note id.
            return await WebApiHelper.DeleteIndividuazioniNota(id);
        }

        public Task<IndividuazioniNotes> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<IndividuazioniNotes>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public async Task<IEnumerable<IndividuazioniNotes>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false)
        {
            // No Init call here, and forceRefresh is ignored; the result is whatever the helper
            // returns for that parent id.
            return await WebApiHelper.GetIndividuazioniNotes(parentID);
        }

        public Task<IEnumerable<IndividuazioniNotes>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> UpdateItemAsync(IndividuazioniNotes item)
        {
            WebApiHelper.Init(StaticConf.SyncServiceNames.ServerAppAPI, null);
            // The item's ID names the record, and the full item goes with the request.
            return await WebApiHelper.PutIndividuazioniNota(item.ID, item);
        }

        public Task<bool> UpdateItemsAsync(IEnumerable<IndividuazioniNotes> items)
        {
            throw new NotImplementedException();
        }
    }
}
