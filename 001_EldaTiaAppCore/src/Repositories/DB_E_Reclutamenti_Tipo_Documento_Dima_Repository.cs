/*
 * Handles ReclutamentiTipoDocumentoDime rows on the shared SQLite connection, guarded by a static
 * lock common to all instances of this class. Rows are grouped by COD_DOCUMENTO and told apart
 * within a document by DIMA. SaveItem uses that pair to choose between Update and InsertOrReplace.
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
    public class DB_E_Reclutamenti_Tipo_Documento_Dima_Repository
    {
        private static object locker = new object();
        private SQLiteConnection database;

        public DB_E_Reclutamenti_Tipo_Documento_Dima_Repository()
        {
            lock (locker)
            {
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        public IEnumerable<ReclutamentiTipoDocumentoDime> GetItems(string COD_DOCUMENTO)
        {
            lock (locker)
            {
                // Returns the rows of one document sorted ascending by ORDINE_DIMA, and an empty
                // sequence when the code has none.
                return database.Table<ReclutamentiTipoDocumentoDime>().Where(i => i.COD_DOCUMENTO == COD_DOCUMENTO).OrderBy(i => i.ORDINE_DIMA);
            }
        }

        public IEnumerable<ReclutamentiTipoDocumentoDime> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<ReclutamentiTipoDocumentoDime>() select i);
            }
        }

        public string SaveItem(ReclutamentiTipoDocumentoDime item)
        {
            lock (locker)
            {
                // Unlike the Documento repository, no code is generated here. For a null or empty
                // COD_DOCUMENTO the item is inserted unchanged, and that same null or empty value
                // is returned.
                if (item.COD_DOCUMENTO != null && item.COD_DOCUMENTO != String.Empty)
                {
                    // The existence test uses COD_DOCUMENTO together with DIMA. Two rows of the
                    // same document with different DIMA values therefore take separate paths.
                    if (database.Table<ReclutamentiTipoDocumentoDime>().Where(w => w.COD_DOCUMENTO == item.COD_DOCUMENTO && w.DIMA == item.DIMA).FirstOrDefault() != null)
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
                // Removes every ReclutamentiTipoDocumentoDime row and returns the count deleted.
                return database.DeleteAll<ReclutamentiTipoDocumentoDime>();
            }
        }
    }
}
