/*
 * Provides access to ReclutamentiTipoDocumento rows through the SQLite connection from
 * ApplicationDataContext. Each call holds a static lock shared by all instances of this class.
 * Lookups and the save path identify a document type by COD_DOCUMENTO. SaveItem returns that code
 * after storing the item. DeleteAllItem clears the whole table.
 */
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldaTia.App.Core.Repositories
{
    public class DB_E_Reclutamenti_Tipo_Documento_Repository
    {
        private static object locker = new object();
        private SQLiteConnection database;

        public DB_E_Reclutamenti_Tipo_Documento_Repository()
        {
            lock (locker)
            {
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        public IEnumerable<ReclutamentiTipoDocumento> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<ReclutamentiTipoDocumento>() select i);
            }
        }

        public IEnumerable<EventItem> GetItemsList()
        {
            lock (locker)
            {
                return (from i in database.Table<ReclutamentiTipoDocumento>() select new EventItem());
            }
        }

        public ReclutamentiTipoDocumento GetItem(string cod_Azi, string idTipo)
        {
            lock (locker)
            {
                // Filters on COD_DOCUMENTO only and returns the first match, or null when there is
                // none.
                return (from x in database.Table<ReclutamentiTipoDocumento>() where x.COD_DOCUMENTO == idTipo select x).FirstOrDefault();
            }
        }

        public void UpdateSyncItem(string cod_Azi, string idTipo)
        {
            lock (locker)
            {
                var cu = (from x in database.Table<ReclutamentiTipoDocumento>() where x.COD_DOCUMENTO == idTipo select x).FirstOrDefault();
                database.Update(cu);
            }
        }

        public string SaveItem(ReclutamentiTipoDocumento item)
        {
            lock (locker)
            {
                // A filled code that already exists leads to Update, and a filled code that is not
                // yet stored leads to InsertOrReplace. A null or empty code leads to a plain
                // Insert, returning the item's code without change because no code is assigned
                // here.
                if (item.COD_DOCUMENTO != null && item.COD_DOCUMENTO != String.Empty)
                {
                    // The existence check looks at COD_DOCUMENTO alone, so a second item with the
                    // same code updates the stored one instead of adding a row.
                    if (database.Table<ReclutamentiTipoDocumento>().Where(w => w.COD_DOCUMENTO == item.COD_DOCUMENTO).FirstOrDefault() != null)
                    {
                        database.Update(item);
                        return item.COD_DOCUMENTO;
                    }
                    else
                    {
                        database.InsertOrReplace(item);
                        return item.COD_DOCUMENTO;
                    }
                }
                else
                {
                    database.Insert(item);
                    return item.COD_DOCUMENTO;
                }
            }
        }

        public int DeleteItem(Evento item)
        {
            lock (locker)
            {
                return database.Delete(item);
            }
        }
        public int DeleteAllItem()
        {
            lock (locker)
            {
                // Removes every ReclutamentiTipoDocumento row and returns how many were deleted.
                return database.DeleteAll<ReclutamentiTipoDocumento>();
            }
        }
    }
}
