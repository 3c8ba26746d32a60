/*
 * Stores HotelsAttivazioni rows in the shared SQLite connection, keyed by company code and hotel
 * code, with every call queued on a static lock. It offers lookup by that pair, plain and forced
 * inserts, a bulk insert, and deletion of one row or all rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Models;

namespace EldaTia.App.Core.Repositories
{
    public class DB_E_HotelsAttivazioni_Repository
    {
        SQLite.SQLiteConnection database;
        static object locker = new object();

        public DB_E_HotelsAttivazioni_Repository()
        {
            lock (locker)
            {
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        public IEnumerable<HotelsAttivazioni> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<HotelsAttivazioni>() select i);
            }
        }

        public HotelsAttivazioni GetItem(string cod_Azi, string cod_Hotel)
        {
            lock (locker)
            {
                return database.Table<HotelsAttivazioni>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.COD_HOTEL == cod_Hotel);
            }
        }

        public int SaveItem(HotelsAttivazioni item)
        {
            lock (locker)
            {
                // With both keys filled the row is taken to exist and Update is used, which
                // changes only a row that already has these keys. An empty key falls back to
                // Insert.
                if (!String.IsNullOrEmpty(item.COD_AZI) && !String.IsNullOrEmpty(item.COD_HOTEL))
                {
                    return database.Update(item);
                }
                else
                {
                    return database.Insert(item);
                }
            }
        }

        public int InsertAllItem(List<HotelsAttivazioni> items)
        {
            lock (locker)
            {
                // The true argument makes sqlite-net run the whole list in one transaction. The
                // method returns the number of rows inserted.
                return database.InsertAll(items, true);
            }
        }

        public int InsertItem(HotelsAttivazioni item)
        {
            lock (locker)
            {
                return database.Insert(item);
            }
        }

        public int SaveItemForced(HotelsAttivazioni item)
        {
            lock (locker)
            {
                // InsertOrReplace overwrites any row with the same primary key, so it works
                // whether or not the hotel was already stored.
                return database.InsertOrReplace(item);
            }
        }

        public int DeleteItem(HotelsAttivazioni item)
        {
            lock (locker)
            {
                return database.Delete(item);
            }
        }

        public int DeleteAllItems()
        {
            lock (locker)
            {
                // Empties the table and returns how many rows were removed.
                return database.DeleteAll<HotelsAttivazioni>();
            }
        }
    }
}
