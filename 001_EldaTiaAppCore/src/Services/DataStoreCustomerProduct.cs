/*
 * Serves a customer's purchased items through the IWebApiHelper passed to the constructor, which
 * both working calls use without calling Init first. The parent id arrives as a string and is
 * parsed to a Guid before each request.
 */
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Services
{
    public class DataStoreCustomerProduct : IDataStore<ClientItem>
    {
        public IWebApiHelper WebApiHelper { get; }

        public DataStoreCustomerProduct(IWebApiHelper webApiHelper)
        {
            WebApiHelper = webApiHelper;
        }
        public Task<bool> AddItemAsync(ClientItem item)
        {
            throw new NotImplementedException();
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<ClientItem> GetItemAsync(string id)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<ClientItem>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItemAsync(ClientItem item)
        {
            throw new NotImplementedException();
        }

        public Task<bool> UpdateItemsAsync(IEnumerable<ClientItem> items)
        {
            throw new NotImplementedException();
        }

        public Task<IEnumerable<ClientItem>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false)
        {
            throw new NotImplementedException();
        }

        public async Task<IEnumerable<ClientItem>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false)
        {
            // Guid.Parse throws a FormatException for text that is not a GUID and an
            // ArgumentNullException for null, before any request is made. Take and skip pass
            // through unchanged for paging, and forceRefresh is not used.
            return await WebApiHelper.GetCustomerPurchasedItems(Guid.Parse(parentID), take, skip);
        }

        public Task<int> Count()
        {
            throw new NotImplementedException();
        }

        public async Task<int> Count(string parentID)
        {
            // Counts the purchased parties for the same customer id, parsed the same way.
            return await WebApiHelper.GetCustomerPurchasedPartiesCountAsync(Guid.Parse(parentID));
        }
    }
}
