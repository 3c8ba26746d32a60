/*
 * Manages Reclutamento rows on the shared SQLite connection, identified by COD_AZI plus
 * GUID_RECLUTAMENTO. Most methods hold a static lock that all instances of this class share.
 * SaveItem returns the record's GUID and assigns a new one when the item carries Guid.Empty.
 * GetNotSyncedItemCount counts the rows whose RECLUTAMENTO_STATO is null, reporting any exception
 * to Analytics.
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
    public class DB_E_Reclutamento_Repository
    {
        private static object locker = new object();
        private SQLiteConnection database;

        public DB_E_Reclutamento_Repository()
        {
            lock (locker)
            {
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        public IEnumerable<Reclutamento> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<Reclutamento>() select i);
            }
        }

        public IEnumerable<Reclutamento> GetItemsList()
        {
            lock (locker)
            {
                return (from i in database.Table<Reclutamento>() select new Reclutamento());
            }
        }

        /// <summary>
        /// Counts the rows whose RECLUTAMENTO_STATO is null. On an exception the error is sent to
        /// Analytics.Track and 0 is returned, so callers get 0 both for no matching rows and for a
        /// failed query.
        /// </summary>
        public int GetNotSyncedItemCount()
        {
            int toret = 0;
            try
            {
                toret = database.Table<Reclutamento>().Where(arg => arg.RECLUTAMENTO_STATO == null).Count();
            }
            catch (Exception ex)
            {
                Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsLevels.Error);
            }
            return toret;            
        }

        public Reclutamento GetItem(string cod_Azi, Guid guidReclutamento)
        {
            lock (locker)
            {
                // Returns null when no recruitment matches both the company code and the GUID.
                return (from x in database.Table<Reclutamento>() where x.COD_AZI == cod_Azi && x.GUID_RECLUTAMENTO == guidReclutamento select x).FirstOrDefault();
            }
        }

        public void UpdateSyncItem(string cod_Azi, Guid cod_Reclutamento)
        {
            lock (locker)
            {
                var cu = (from x in database.Table<Reclutamento>() where x.COD_AZI == cod_Azi && x.GUID_RECLUTAMENTO == cod_Reclutamento select x).FirstOrDefault();
                database.Update(cu);
            }
        }

        public Guid SaveItem(Reclutamento item)
        {
            lock (locker)
            {
                if (item.GUID_RECLUTAMENTO != Guid.Empty)
                {
                    // Each matching row is projected to true, and FirstOrDefault yields false when
                    // nothing matches. The condition therefore holds exactly when a row with the
                    // same COD_AZI and GUID_RECLUTAMENTO is already stored.
                    if (database.Table<Reclutamento>().Where(w => w.COD_AZI == item.COD_AZI && w.GUID_RECLUTAMENTO == item.GUID_RECLUTAMENTO).Select(w => w.GUID_RECLUTAMENTO == item.GUID_RECLUTAMENTO).FirstOrDefault())
                    {
                        database.Update(item);
                        return item.GUID_RECLUTAMENTO;
                    }
                    else
                    {
                        database.InsertOrReplace(item);
                        return item.GUID_RECLUTAMENTO;
                    }
                }
                else
                {
                    // The generated GUID is written onto the caller's item before Insert. The
                    // returned value, the item and the stored row all carry the same key.
                    item.GUID_RECLUTAMENTO = Guid.NewGuid();
                    database.Insert(item);
                    return item.GUID_RECLUTAMENTO;
                }
            }
        }

        public int DeleteItem(Reclutamento item)
        {
            lock (locker)
            {
                // Deletes by the model's primary key and returns the number of rows removed.
                return database.Delete(item);
            }
        }
    }
}
