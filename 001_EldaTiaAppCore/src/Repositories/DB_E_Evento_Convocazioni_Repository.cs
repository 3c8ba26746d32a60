using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldaTia.App.Core.Repositories
{
    /// <summary>
    /// Repository for event convocations, sharing one lock across all instances.
    /// </summary>
    public class DB_E_Evento_Convocazioni_Repository
    {
        private static object locker = new object();

        private SQLite.SQLiteConnection database;

        public DB_E_Evento_Convocazioni_Repository()
        {
            lock (locker)
            {
                // The connection comes from ApplicationDataContext rather than from DB.
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        #region Select

        /// <summary>
        /// Restituisce tutti gli item presenti in archivio
        /// </summary>
        public IEnumerable<EventoConvocazioni> GetItems()
        {
            lock (locker)
            {
                // The query is returned unexecuted, so it runs after the lock is released, when
                // the caller enumerates it.
                return (from i in database.Table<EventoConvocazioni>() select i);
            }
        }

        public EventoConvocazioni GetItem(string cod_Azi, Guid? cod_Evento)
        {
            lock (locker)
            {
                return database.Table<EventoConvocazioni>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.COD_EVENTO == cod_Evento);
            }
        }

        #endregion Select

        #region Writes

        /// <summary>
        /// Aggiorna o inserisce un nuovo record in archivio.
        /// </summary>
        public int SaveItem(EventoConvocazioni item)
        {
            lock (locker)
            {
                // A record with both key values set is updated, or inserted if no such row exists;
                // a record missing a key is inserted.
                if (!string.IsNullOrEmpty(item.COD_AZI) && item.COD_EVENTO != null && item.COD_EVENTO != Guid.Empty)
                {
                    int rows = database.Update(item);
                    return rows > 0 ? rows : database.Insert(item);
                }
                else
                {
                    return database.Insert(item);
                }
            }
        }

        /// <summary>
        /// Rimuove un item dall'archivio
        /// </summary>
        public int DeleteItem(EventoConvocazioni item)
        {
            lock (locker)
            {
                return database.Delete(item);
            }
        }

        #endregion Writes
    }
}
