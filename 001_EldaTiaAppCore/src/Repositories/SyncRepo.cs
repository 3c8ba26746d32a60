/*
 * Adds sync reads to Repo<T>: valid items, and items changed since a given time. Both filter in
 * memory after AsEnumerable, so each call reads the whole table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;
using SQLite;

namespace EldaTia.App.Core.Repositories;

public class SyncRepo<T> : Repo<T>, ISyncRepo<T> where T : IBaseSyncEntity, new()
{
    /// <summary>
    /// Return undeleted entities whose row state is unset or Ok
    /// </summary>
    public IEnumerable<T> GetValidItems()
    {
        var res = Db.Table<T>().AsEnumerable().Where(x => !x.Deleted.HasValue && (!x.RowState.HasValue || x.RowState == RowStateEnum.Ok));

        return res;
    }

    /// <summary>
    /// A row counts as changed if it was updated at or after since, or if it is marked ServerError;
    /// IgnoreSync rows are always excluded. Without since, every row that is not IgnoreSync is
    /// returned, including deleted ones.
    /// </summary>
    public IEnumerable<T> GetChangedItems(DateTime? since)
    {
        if (since.HasValue)
        {
            var res = Db.Table<T>().AsEnumerable().Where(x =>
                x.RowState != RowStateEnum.IgnoreSync
                && ((x.DateUpdated >= since.Value) || x.RowState == RowStateEnum.ServerError));
            return res;
        }
        else
        {
            return Db.Table<T>().AsEnumerable().Where(x => x.RowState != RowStateEnum.IgnoreSync);
        }
    }
}
