/*
 * Stores ReclutamentiDocumento rows on the shared SQLite connection, with one static lock per
 * class around each database call. Lookups filter on COD_AZI and GUID_RECLUTAMENTO, and the
 * single-item lookup also filters on COD_TIPO_DOCUMENTO. SaveItem always returns the document's
 * COD_DOCUMENTO, creating one from a new GUID when the item arrives without it, so callers can use
 * the returned code to find the row later.
 */
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldaTia.App.Core.Repositories
{
    public class DB_E_Reclutamenti_Documento_Repository
    {
        private static object locker = new object();
        private SQLiteConnection database;

        public DB_E_Reclutamenti_Documento_Repository()
        {
            lock (locker)
            {
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        public IEnumerable<ReclutamentiDocumento> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<ReclutamentiDocumento>() select i);
            }
        }

        public IEnumerable<ReclutamentiDocumento> GetItemsList()
        {
            lock (locker)
            {
                return (from i in database.Table<ReclutamentiDocumento>() select new ReclutamentiDocumento());
            }
        }

        public IEnumerable<ReclutamentiDocumento> GetItems(string cod_Azi, Guid? guidReclutamento)
        {
            lock (locker)
            {
                return (from x in database.Table<ReclutamentiDocumento>() where x.COD_AZI == cod_Azi && x.GUID_RECLUTAMENTO == guidReclutamento select x);
            }
        }

        public ReclutamentiDocumento GetItem(string cod_Azi, Guid? guidReclutamento, string codTipoDocumento)
        {
            lock (locker)
            {
                // Returns null when no document matches all three values.
                return (from x in database.Table<ReclutamentiDocumento>() where x.COD_AZI == cod_Azi && x.GUID_RECLUTAMENTO == guidReclutamento && x.COD_TIPO_DOCUMENTO == codTipoDocumento select x).FirstOrDefault();
            }
        }

        public void UpdateSyncItem(string cod_Azi, Guid? guidReclutamento)
        {
            lock (locker)
            {
                var cu = database.Table<ReclutamentiDocumento>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.GUID_RECLUTAMENTO == guidReclutamento);
                database.Update(cu); 
            }
        }

        public string SaveItem(ReclutamentiDocumento item)
        {
            lock (locker)
            {
                // There are three cases. A filled code with no row for the same COD_AZI and
                // COD_DOCUMENTO goes to InsertOrReplace. A filled code that already has such a row
                // goes to Update. A null or empty code gets a fresh code and a plain Insert.
                if (!string.IsNullOrEmpty(item.COD_DOCUMENTO))
                {
                    if (database.Table<ReclutamentiDocumento>().Where(w => w.COD_AZI == item.COD_AZI && w.COD_DOCUMENTO == item.COD_DOCUMENTO).FirstOrDefault() == null)
                    {
                        database.InsertOrReplace(item);
                        return item.COD_DOCUMENTO;
                    }
                    else
                    {
                        database.Update(item);
                        return item.COD_DOCUMENTO;
                    }
                }
                else
                {
                    // The new code is written onto the caller's item before Insert. The object
                    // passed in and the stored row therefore carry the same COD_DOCUMENTO that is
                    // returned.
                    item.COD_DOCUMENTO = Guid.NewGuid().ToString();
                    database.Insert(item);
                    return item.COD_DOCUMENTO;
                }
            }
        }

        public int DeleteItem(ReclutamentiDocumento item)
        {
            lock (locker)
            {
                // Delete matches the row by the model's primary key and returns the number of rows
                // removed.
                return database.Delete(item);
            }
        }
    }
}
