/*
 * Generic repository over the shared sqlite-net connection from DB.Instance, for entities with a
 * Guid Id and audit dates. Insert fills a missing Id and timestamps. Update refreshes DateUpdated
 * unless it runs in sync mode. Delete either removes the row or soft-deletes it by stamping
 * Deleted and DateUpdated. Subclasses use Db for their own queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;
using SQLite;

namespace EldaTia.App.Core.Repositories;

public class Repo<T> : IRepo<T>
    where T : IBaseEntity, new()
{
    protected SQLiteConnection Db;

    public Repo()
    {
        Db = DB.Instance.Database;
    }

    public T Get(Guid guid)
    {
        return Db.Get<T>(guid);
    }

    public IEnumerable<T> GetItems()
    {
        return Db.Table<T>().Select(i => i);
    }

    public int Insert(T item)
    {
        if (item.Id == Guid.Empty)
        {
            item.Id = Guid.NewGuid();
        }
        
        
        if (!item.DateCreated.HasValue)
        {
            item.DateCreated = DateTime.UtcNow;
        }

        if (!item.DateUpdated.HasValue)
        {
            item.DateUpdated = DateTime.UtcNow;
        }

        return Db.Insert(item);
    }

    /// <summary>
    /// In sync mode an existing DateUpdated, such as one received from elsewhere, is kept, and only
    /// a missing one is filled; otherwise it is always reset to now.
    /// </summary>
    public int Update(T item, bool syncMode=false)
    {
        if (!item.DateUpdated.HasValue)
        {
            item.DateUpdated = DateTime.UtcNow;
        }
        
        if (!syncMode)
        {
            item.DateUpdated = DateTime.UtcNow;
        }
        
        return Db.Update(item);
    }

    /// <summary>
    /// With remove false the row stays in the table and only Deleted and DateUpdated change, so
    /// readers must filter on Deleted.
    /// </summary>
    public int Delete(T item, bool remove = false)
    {
        int result = 0;
        if (remove)
        {
            result = Db.Delete(item);
        }
        else
        {
            var now = DateTime.UtcNow;
            item.Deleted = now;
            item.DateUpdated = now;
            result = Db.Update(item);
        }

        return result;
    }

    public int Delete(Guid guid, bool remove = false)
    {
        int result = 0;
        if (remove)
        {
            result = Db.Delete<T>(guid);
        }
        else
        {
            var entity = Db.Get<T>(guid);
            var now = DateTime.UtcNow;
            entity.Deleted = now;
            entity.DateUpdated = now;
            result = Db.Update(entity);
        }

        return result;
    }
}
