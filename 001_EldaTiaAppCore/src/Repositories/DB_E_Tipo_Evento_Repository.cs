/*
 * Reads and writes TipoEvento rows on the SQLite connection from ApplicationDataContext, with a
 * static lock shared by all instances of this class. Listing returns only visible types sorted by
 * TIPOLOGIA. Single rows are addressed by their Guid ID. SaveItemForced catches failures, reports
 * them to Analytics and returns -1.
 */
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyticsTrack.SDK.Enums;

namespace EldaTia.App.Core.Repositories
{
    public class DB_E_Tipo_Evento_Repository
    {
        private static object locker = new object();
        private SQLiteConnection database;

        public DB_E_Tipo_Evento_Repository()
        {
            lock (locker)
            {
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        public IEnumerable<TipoEvento> GetItems()
        {
            lock (locker)
            {
                // Rows with VISIBILE false are left out, and the rest come back ascending by
                // TIPOLOGIA.
                return (from i in database.Table<TipoEvento>() where i.VISIBILE == true orderby i.TIPOLOGIA select i);
            }
        }

        public TipoEvento GetItem(Guid id)
        {
            lock (locker)
            {
                // Returns null when no type has the given ID.
                return (from x in database.Table<TipoEvento>() where x.ID == id select x).FirstOrDefault();
            }
        }

        public int SaveItem(TipoEvento item)
        {
            lock (locker)
            {
                // A non-empty ID goes to Update. An ID equal to Guid.Empty goes to Insert
                // unchanged, because no ID is generated here.
                if (item.ID != Guid.Empty)
                {
                    return database.Update(item);
                }
                else
                {
                    return database.Insert(item);
                }
            }
        }

        public int InsertAllItems(List<TipoEvento> items)
        {
            lock (locker)
            {
                return database.InsertAll(items);
            }
        }

        public int SaveItemForced(TipoEvento item)
        {
            lock (locker)
            {
                // -1 stays the result if InsertOrReplace throws. Callers can tell a failure apart
                // from a row count, which is never negative.
                int toret = -1;

                try
                {
                    toret = database.InsertOrReplace(item);
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsLevels.Error);
                }

                return toret;
            }
        }

        public int DeleteItem(Guid id)
        {
            lock (locker)
            {
                // Deletes the row whose primary key equals id and returns the count removed, 0
                // when none matched.
                return database.Delete<TipoEvento>(id);
            }
        }
        public int DeleteAllItems()
        {
            lock (locker)
            {
                // Removes every TipoEvento row, including those that are not visible.
                return database.DeleteAll<TipoEvento>();
            }
        }

    }
}
