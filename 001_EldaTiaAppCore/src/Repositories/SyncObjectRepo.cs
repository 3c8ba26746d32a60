/*
 * Keeps one SyncObject row per entity name, holding the last sync time and a summary. The generic
 * GetLastSyncDate resolves the name through Reflection.GetSyncTableName and then reads the row by
 * name. UpdateLastSyncDate inserts the row or updates it.
 */
using System;
using System.Linq;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Helpers;
using SQLite;

namespace EldaTia.App.Core.Repositories;

public class SyncObjectRepo
{
    protected SQLiteConnection Db;

    public SyncObjectRepo()
    {
        Db = DB.Instance.Database;
    }

    public DateTime? GetLastSyncDate<T>(T table) where T : IBaseSyncEntity, new()
    {
        var syncTableName = Reflection.GetSyncTableName(table);
        return GetLastSyncDate(syncTableName);
    }

    public DateTime? GetLastSyncDate(string tableName)
    {
        DateTime? result = null;
        // SingleOrDefault throws if two rows share the name. No row, or a row with Id 0, gives
        // null.
        var row = Db.Table<SyncObject>().Where(x => x.EntityName.Equals(tableName)).SingleOrDefault();
        if (row?.Id > 0)
        {
            result = row.LastSync;
        }

        return result;
    }

    public int UpdateLastSyncDate(string tableName, DateTime? lastSync, string syncSummary="")
    {
        int result = 0;
        if (!lastSync.HasValue)
            lastSync = DateTime.UtcNow;
        var row = Db.Table<SyncObject>().Where(x => x.EntityName.Equals(tableName)).SingleOrDefault();
        // The insert path reports 1 without reading the result of Db.Insert; a missing lastSync
        // was already set to the current UTC time.
        if (row == null || row.Id == 0)
        {
            Db.Insert(new SyncObject()
            {
                EntityName = tableName,
                LastSummary = syncSummary,
                LastSync = lastSync
            });
            result = 1;
        }
        else
        {
            row.LastSync = lastSync;
            row.LastSummary=syncSummary;
            result = Db.Update(row);
        }

        return result;
    }
}
