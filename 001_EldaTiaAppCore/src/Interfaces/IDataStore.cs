/*
 * Async CRUD contract for BaseModel items keyed by string IDs. It offers paged reads with optional
 * take and skip, reads and counts scoped by a parent reference ID, and a forceRefresh flag on
 * every read of many items.
 */
using EldaTia.App.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EldaTia.App.Core.Interfaces
{
    public interface IDataStore<T> where T : BaseModel
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> UpdateItemsAsync(IEnumerable<T> items);

        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(int? take = null, int? skip = null, bool forceRefresh = false);
        Task<IEnumerable<T>> GetItemsAsyncFromReferenceID(string parentID, bool forceRefresh = false);
        Task<IEnumerable<T>> GetItemsAsyncFromReferenceID(string parentID, int? take = null, int? skip = null, bool forceRefresh = false);
        Task<int> Count();
        Task<int> Count(string parentID);
    }
}
