/*
 * Reads and writes EventoPartecipantiContatori rows on the SQLite connection supplied by
 * ApplicationDataContext. Each call is serialised on a lock shared by every instance of the class.
 */
using System.Collections.Generic;
using System.Linq;

namespace EldaTia.App.Core.Repositories
{
    using EldaTia.App.Core.DBEngine;
    using EldaTia.App.Core.Models;
    using EldaTia.App.Core.Utilities;

    using System;
    using System.Collections.Generic;

    public class DB_E_Evento_Partecipanti_Contatori_Repository
    {
        /// <summary>
        /// The lock is static, so one lock covers all instances; the constructor and every method
        /// take it.
        /// </summary>
        private static object locker = new object();

        private SQLite.SQLiteConnection database;

        public DB_E_Evento_Partecipanti_Contatori_Repository()
        {
            lock (locker)
            {
                // The connection is fetched once here and kept for the object's lifetime.
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        #region Select

        /// <summary>
        /// Restituisce tutti gli item presenti in archivio
        /// </summary>
        public IEnumerable<EventoPartecipantiContatori> GetItems()
        {
            lock (locker)
            {
                // Returns a deferred query; no rows are read until the caller enumerates it.
                return (from i in database.Table<EventoPartecipantiContatori>() select i);
            }
        }

        /// <summary>
        /// Restituisce i contatori dei partecipanti ad un evento
        /// </summary>
        public IEnumerable<EventoPartecipantiContatori> GetItems(string cod_Azi, Guid? cod_Evento)
        {
            lock (locker)
            {
                // Filters on both COD_AZI and COD_EVENTO, and is deferred like the overload above.
                return database.Table<EventoPartecipantiContatori>().Where(i => i.COD_AZI == cod_Azi && i.COD_EVENTO == cod_Evento);
            }
        }

        public EventoPartecipantiContatori GetItem(string cod_Azi, Guid cod_Evento)
        {
            lock (locker)
            {
                // FirstOrDefault runs immediately and returns null when no row matches both keys.
                return database.Table<EventoPartecipantiContatori>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.COD_EVENTO == cod_Evento);
            }
        }

        #endregion Select

        #region Writes

        /// <summary>
        /// Aggiorna o inserisce un nuovo record in archivio.
        /// </summary>
        public int SaveItem(EventoPartecipantiContatori item)
        {
            lock (locker)
            {
                // -1 marks a failed write, distinct from any row count. The exception goes to
                // Analytics.Track and is not rethrown.
                int i = -1;
                try
                {
                    // Replaces any row with the same primary key, or inserts one, and returns the
                    // number of rows affected.
                    i = database.InsertOrReplace(item);
                }
                catch (Exception ex)
                {
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace);
                }
                return i;
            }
        }

        /// <summary>
        /// Rimuove un item dall'archivio
        /// </summary>
        public int DeleteItem(EventoPartecipantiContatori item)
        {
            lock (locker)
            {
                // sqlite-net deletes by the item's primary key and returns the number of rows
                // removed.
                return database.Delete(item);
            }
        }

        #endregion Writes

    }
}
