/*
 * Reads and writes Evento rows in the shared SQLite connection and turns them into EventItem
 * objects for the event lists. Most members run their query inside one static lock. The query
 * methods return LINQ results, and the update methods look up a row by COD_AZI and COD_EVENTO,
 * change one field and write the row back. Sync state lives in three fields: COD_EVENTO_SERVER
 * (null or Guid.Empty means no server code yet), SINCRONIZZATO_IL (time of the last sync) and
 * IS_SYNCED, which sets the colour ComposeEventItem gives each item. The save and update methods
 * catch exceptions, report them through Analytics.Track and return normally; SaveItem then returns
 * null and UpdateItem returns -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Models;
using EldaTia.App.Core.Utilities;

namespace EldaTia.App.Core.Repositories
{
    public class DB_E_Evento_Repository
    {
        /// <summary>
        /// Connection taken once from ApplicationDataContext in the constructor and used by every
        /// method.
        /// </summary>
        SQLite.SQLiteConnection database;
        /// <summary>
        /// Static, so all instances of this repository queue their database calls on one object;
        /// the hotels repository has a lock of its own.
        /// </summary>
        static object locker = new object();

        public DB_E_Evento_Repository()
        {
            lock (locker)
            {
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        public IEnumerable<Evento> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<Evento>() select i);
            }
        }

        /// <summary>
        /// Events with no server code yet, meaning COD_EVENTO_SERVER is null or Guid.Empty.
        /// </summary>
        public IEnumerable<Evento> GetItemsToSync()
        {
            lock (locker)
            {
                return database.Table<Evento>().Where(i => (i.COD_EVENTO_SERVER == null || i.COD_EVENTO_SERVER == Guid.Empty));
            }
        }
         
        /// <summary>
        /// Counts the events whose IS_SYNCED is false, which are the ones ComposeEventItem colours
        /// NotSynced.
        /// </summary>
        public int CheckPartecipantsToSyncNew()
        {
            lock (locker)
            {
                return database.Table<Evento>().Where(i => i.IS_SYNCED == false).Count();
            }
        }

        /// <summary>
        /// Finds one local event of a company by COD_AZI plus COD_EVENTO, and keeps it only while
        /// it still has no server code.
        /// </summary>
        public IEnumerable<Evento> GetItems(string cod_Azi, Guid? cod_Evento, Guid? cod_Evento_Server)
        {
            lock (locker)
            {
                return database.Table<Evento>().Where(i => i.COD_AZI == cod_Azi
                                                        && i.COD_EVENTO == cod_Evento
                                                        && (i.COD_EVENTO_SERVER == null || i.COD_EVENTO_SERVER == Guid.Empty));
            }
        }

       public IEnumerable<EventItem> GetActiveItemsList()
        {
            lock (locker)
            {
                // Left join on the composite key (COD_AZI, COD_HOTEL). DefaultIfEmpty keeps events
                // that have no matching hotel and pairs them with a null hotel.
                var gj = from evento in database.Table<Evento>()
                         join hotel in database.Table<Hotels>() on new { evento.COD_AZI , evento.COD_HOTEL } equals new { hotel.COD_AZI , hotel.COD_HOTEL } into JoinedTable
                         from subpet in JoinedTable.DefaultIfEmpty()
                         select new { evento, hotel = subpet };
                // ELIMINATO != true keeps rows where it is false or null. The newest DATA comes
                // first, and each pair is mapped through ComposeEventItem.
                return from a in gj
                       where a.evento.ELIMINATO != true
                       orderby a.evento.DATA descending
                       select ComposeEventItem(a.evento, a.hotel);
            }
        }

        /// <summary>
        /// Copies the event into a new EventItem through EventItemClone and takes LUOGO from the
        /// hotel name when a hotel is given. COLOR_EVENT is Normal when IS_SYNCED is true and
        /// NotSynced otherwise.
        /// </summary>
        public EventItem ComposeEventItem(Evento e, Hotels h)
        {
            EventItem item = new EventItem();
            item.EventItemClone(ref item, e);
            if (h != null)
            {
                item.LUOGO = h.NOME;
            }
            item.COLOR_EVENT = (e.IS_SYNCED ? EventItem.ColorStates.Normal : EventItem.ColorStates.NotSynced);
            return item;
        }

        public IEnumerable<EventItem> GetAllItemsList()
        {
            lock (locker)
            {
                // Each row becomes an EventItem built from the event fields, without hotel data.
                return (from i in database.Table<Evento>() select ComposeEventItem(i, null));
            }
        }

        public int GetFutureEventsCount()
        {
            // Runs without the lock. Events whose ELIMINATO is null or false count, as in
            // GetActiveItemsList.
            return database.Table<Evento>().Where(arg => arg.DATA > DateTime.Now && (arg.ELIMINATO == null || arg.ELIMINATO == false)).Count();
        }

        public bool IsNotItemSynced(string cod_Azi, Guid? cod_Evento, Guid? cod_Evento_Server)
        {
            // True when the event exists and still has no server code, as filtered by GetItems.
            // Zero matches gives false.
            return (GetItems(cod_Azi, cod_Evento, cod_Evento_Server).Count() > 0);
        }

        /// <summary>
        /// Returns null when no row has this company code and event code.
        /// </summary>
        public Evento GetItem(string cod_Azi, Guid cod_Evento)
        {
            lock (locker)
            {
                return database.Table<Evento>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.COD_EVENTO == cod_Evento);
            }
        }

        /// <summary>
        /// Stamps SINCRONIZZATO_IL with the current local time. A missing row is skipped without
        /// notice, and an exception is logged, not rethrown.
        /// </summary>
        public void UpdateSyncItem(string cod_Azi, Guid cod_Evento)
        {
            lock (locker)
            {
                try
                {
                    var existingRecord = database.Table<Evento>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.COD_EVENTO == cod_Evento);
                    if (existingRecord != null)
                    {
                        existingRecord.SINCRONIZZATO_IL = DateTime.Now;
                        database.Update(existingRecord);
                    }
                }
                catch (Exception ex)
                {
                    Analytics.Track("Evento item: " + cod_Evento.ToString() + "\n e.Message: " + ex.Message, ex.Source, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Sets IS_SYNCED to value, which changes the colour ComposeEventItem assigns. Missing rows
        /// are ignored.
        /// </summary>
        public void UpdateCustomIsSyncItem(string cod_Azi, Guid cod_Evento, bool value)
        {
            lock (locker)
            {
                try
                {
                    var existingRecord = database.Table<Evento>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.COD_EVENTO == cod_Evento);
                    if (existingRecord != null)
                    {
                        existingRecord.IS_SYNCED = value;
                        database.Update(existingRecord);
                    }
                }
                catch (Exception ex)
                {
                    Analytics.Track("Evento item: " + cod_Evento.ToString() + "\n e.Message: " + ex.Message, ex.Source, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Writes ELIMINATO as given, null included. GetActiveItemsList and GetFutureEventsCount
        /// hide the event only when it is true.
        /// </summary>
        public void UpdateEliminatoItem(string cod_Azi, Guid cod_Evento, bool? eliminatoValue)
        {
            lock (locker)
            {
                try
                {
                    var existingRecord = database.Table<Evento>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.COD_EVENTO == cod_Evento);
                    if (existingRecord != null)
                    {
                        existingRecord.ELIMINATO = eliminatoValue;
                        database.Update(existingRecord);
                    }
                }
                catch (Exception ex)
                {
                    Analytics.Track("Evento item: " + cod_Evento.ToString() + "\n e.Message: " + ex.Message, ex.Source, ex.StackTrace);
                }
            }
        }

        /// <param name="eem">Oggetto dal WebService</param>
        public void UpdateItemFast(EventiEliminatoModels eem, string codAziInc, string codInc)
        {
            // Applies one deletion record from the server to the local event. Unlike the other
            // update methods it does not take locker. ev is declared outside the try so the catch
            // can put it in the report.
            Evento ev = null;
            try
            {
                ev = database.Table<Evento>().FirstOrDefault(x => x.COD_AZI == eem.COD_AZI && x.COD_EVENTO == eem.COD_EVENTO);
                if (ev != null)
                {
                    //Eseguo la prima, comunicazione con il server
                    //In pratica flaggo, in sync queci eventi già buttati
                    if (ev.SINCRONIZZATO_IL == null)
                        ev.IS_SYNCED = true;
                    // This is set after the null test above, so only the first sync of a row can
                    // raise IS_SYNCED to true here.
                    ev.SINCRONIZZATO_IL = DateTime.Now;
                    ev.ELIMINATO = eem.ELIMINATO;
                    // Pending participants override the flag set above. On a first sync with 2
                    // pending participants the event ends with IS_SYNCED false; with 0 pending it
                    // ends with IS_SYNCED true.
                    if (DBRepository.DBEventoPartecipantiRepo.CheckPartecipantsToSyncAutobeep(codAziInc, ev.COD_EVENTO, codInc) > 0)
                        ev.IS_SYNCED = false;//Importante mettere la visualizzazione dell'evento nell'elenco degli eventi non ancora aggiornati!

                    database.Update(ev);
                }
            }
            catch (Exception ex)
            {
                Analytics.Track("EventiEliminatoModels item: " + eem.COD_EVENTO.ToString() + "\n ev: " + ev+ "\n e.Message: " + ex.Message, ex.Source, ex.StackTrace);
            }
        }

        public Guid? SaveItem(Evento item)
        {
            lock (locker)
            {
                try
                {
                    // A COD_EVENTO that is null or Guid.Empty means a new event: a fresh Guid is
                    // generated, inserted and returned.
                    if ((item.COD_EVENTO != null && item.COD_EVENTO != Guid.Empty))
                    {
                        // For the stored row with the same keys, this selects whether its server
                        // code equals the item's; FirstOrDefault yields false when no row exists.
                        // So no row, or a stored code X against an item code Y, goes to
                        // InsertOrReplace, while X against X goes to Update.
                        if (!database.Table<Evento>().Where(w => w.COD_AZI == item.COD_AZI && w.COD_EVENTO == item.COD_EVENTO).Select(ev => ev.COD_EVENTO_SERVER == item.COD_EVENTO_SERVER).FirstOrDefault())
                        {
                            database.InsertOrReplace(item);
                            return item.COD_EVENTO;
                        }
                        else
                        {
                            database.Update(item);
                            return item.COD_EVENTO;
                        }
                    }
                    else
                    {
                        item.COD_EVENTO = Guid.NewGuid();
                        database.Insert(item);
                        return item.COD_EVENTO;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged and reported as null instead of a code.
                    Analytics.Track("Evento item: " + item.COD_EVENTO.ToString() + "\n e.Message: " + ex.Message, ex.Source, ex.StackTrace);
                    return null;
                }
            }
        }

        public int UpdateItem(Evento item)
        {
            lock (locker)
            {
                // -1 marks a failed update; otherwise the result is the row count that Update
                // reports.
                int result = -1;
                try
                {
                    result = database.Update(item);
                }
                catch (Exception ex)
                {
                    Analytics.Track("Evento item: " + item.COD_EVENTO.ToString() + "\n e.Message: " + ex.Message, ex.Source, ex.StackTrace);
                }
                return result;
            }
        }

        public int DeleteItem(Evento item)
        {
            lock (locker)
            {
                // Deletes by primary key and returns the number of affected rows. Exceptions are
                // not caught here.
                return database.Delete(item);
            }
        }
    }
}
