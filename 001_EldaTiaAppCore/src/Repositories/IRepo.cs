/*
 * Repository contracts keyed by Guid. ISyncRepo adds queries for valid items and for items changed
 * since a time.
 */
using EldaTia.App.Core.DataModels;

namespace EldaTia.App.Core.Repositories
{
    public interface IRepo<T> where T : IBaseEntity
    {
        T Get(Guid guid);
        IEnumerable<T> GetItems();
        int Insert(T item);
        /// <summary>
        /// Update and Delete return an int. syncMode and remove default to false, so plain calls
        /// take the non-sync path and the non-remove path.
        /// </summary>
        int Update(T item, bool syncMode = false);
        int Delete(T item, bool remove = false);
        int Delete(Guid guid, bool remove = false);
    }

    public interface ISyncRepo<T> : IRepo<T> where T : IBaseSyncEntity
    {
        IEnumerable<T> GetValidItems();
        /// <summary>
        /// The since value is nullable, so callers may pass no starting time.
        /// </summary>
        IEnumerable<T> GetChangedItems(DateTime? since);
    }
}
