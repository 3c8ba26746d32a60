/*
 * Reads and writes EventoPartecipanti rows in the SQLite database that ApplicationDataContext
 * supplies, and counts rows still waiting to be synchronized. The filter methods build sqlite-net
 * queries on the key fields COD_AZI, COD_EVENTO and COD_INC, and on SINCRONIZZATO_IL, which is
 * null until a row is marked as synced. The Check methods build on those queries to count pending
 * rows, and UpdateSyncDateTimeItem stamps a row as synced. Every public method takes the same
 * static lock, and the write methods report failures to Analytics.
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
    public class DB_E_Evento_Partecipanti_Repository
    {

        /// <summary>
        /// Connection taken once in the constructor and used by every method of this instance.
        /// </summary>
        SQLiteConnection database;
        /// <summary>
        /// Static, so one lock covers all instances of the repository; Monitor locks are reentrant,
        /// so methods that call GetItem or GetItems while holding it do not deadlock.
        /// </summary>
        static object locker = new object();

        public DB_E_Evento_Partecipanti_Repository()
        {
            lock (locker)
            {
                // get the database from the data context
                this.database = ApplicationDataContext.Instance.GetDB();
            }
        }

        /// <summary>
        /// Returns a deferred query, so it reads the table when the caller enumerates it, not here.
        /// </summary>
        public IEnumerable<EventoPartecipanti> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<EventoPartecipanti>() select i);
            }
        }

        /// <summary>
        /// COD_EVENTO is compared with a nullable Guid.
        /// </summary>
        public IEnumerable<EventoPartecipanti> GetItems(string cod_Azi, Guid? cod_Evento)
        {
            lock (locker)
            {
                return (database.Table<EventoPartecipanti>().Where(i => i.COD_AZI == cod_Azi && i.COD_EVENTO == cod_Evento));
            }
        }

        public IEnumerable<EventoPartecipanti> GetItemsToUpdate()
        {
            lock (locker)
            {
                return (database.Table<EventoPartecipanti>().Where(i => i.SINCRONIZZATO_IL == null));
            }
        }

        public IEnumerable<EventoPartecipanti> GetItemsToUpdate(string cod_Azi, Guid? cod_Evento)
        {
            lock (locker)
            {
                return (database.Table<EventoPartecipanti>().Where(i => i.COD_AZI == cod_Azi && i.COD_EVENTO == cod_Evento && i.SINCRONIZZATO_IL == null));
            }
        }

        public IEnumerable<EventoPartecipanti> GetItems(string cod_Azi, string cod_Inc)
        {
            lock (locker)
            {
                return (database.Table<EventoPartecipanti>().Where(i => i.COD_AZI == cod_Azi && i.COD_INC == cod_Inc));
            }
        }

        public IEnumerable<EventoPartecipanti> GetItems(string cod_Azi, Guid cod_Evento, string cod_Inc)
        {
            lock (locker)
            {
                return (database.Table<EventoPartecipanti>().Where(i => i.COD_AZI == cod_Azi && i.COD_EVENTO == cod_Evento && i.COD_INC == cod_Inc));
            }
        }
        
        /// <summary>
        /// Returns the first row that matches all three keys, or null if there is none.
        /// </summary>
        public EventoPartecipanti GetItem(string cod_Azi, Guid cod_Evento, string cod_Inc)
        {
            lock (locker)
            {
                return database.Table<EventoPartecipanti>().FirstOrDefault(x => x.COD_AZI == cod_Azi && x.COD_EVENTO == cod_Evento && x.COD_INC == cod_Inc);
            }
        }

        /// <summary>
        /// Counts the event's rows for participants with no synced row at all. Example: rows A
        /// synced, A pending and B pending give the synced set {A}, so only B's row counts and the
        /// result is 1.
        /// </summary>
        public int CheckPartecipantsToSync(string cod_Azi, Guid? cod_Evento)
        {
            lock (locker)
            {
                IEnumerable<EventoPartecipanti> si = this.GetItems(cod_Azi, cod_Evento);

                IEnumerable<string> partecipantsAtSingleEventList = si.Where(p => p.SINCRONIZZATO_IL != null).Select(p => p.COD_INC);

                int ttemp = 0;

                if (partecipantsAtSingleEventList != null)
                {
                    ttemp = si.Where(p => !partecipantsAtSingleEventList.Contains(p.COD_INC)).Count();
                }

                return ttemp;
            }
        }

        /// <summary>
        /// Result is 0 when no event has pending participants; otherwise it is the count for the
        /// first such event found, not a total across events.
        /// </summary>
        public int CheckPartecipantsToSyncFast()
        {
            lock (locker)
            {
                int t = 0;
                // Left join of events to their participants, reduced to distinct events, so events
                // with no participant rows are also visited.
                IEnumerable<Evento> eventiList = (from e in database.Table<Evento>()
                                                  join ep in database.Table<EventoPartecipanti>()
                            on new { e.COD_AZI, e.COD_EVENTO } equals new { ep.COD_AZI, ep.COD_EVENTO } into JoinedTable
                                                  from participant in JoinedTable.DefaultIfEmpty()
                                                  select e).Distinct();

                if (eventiList != null)
                {
                    foreach (var evento in eventiList)
                    {
                        IEnumerable<EventoPartecipanti> si = this.GetItems(evento.COD_AZI, evento.COD_EVENTO);

                        IEnumerable<string> partecipantsAtSingleEventList = si.Where(p => p.SINCRONIZZATO_IL != null).Select(p => p.COD_INC);

                        int ttemp = 0;

                        if (partecipantsAtSingleEventList != null)
                        {
                            ttemp = si.Where(p => !partecipantsAtSingleEventList.Contains(p.COD_INC)).Count();

                            if (ttemp > 0)
                            {
                                t += ttemp;
                                // Stops at the first event with pending participants, so later
                                // events are not counted.
                                break;
                            }
                        }
                    }
                }

                return t;
            }
        }

        /// <summary>
        /// For one participant, counts pending rows in events where that participant has no synced
        /// row yet. Example: E1 has one synced and one pending row, E2 has only a pending row; E1
        /// is excluded and the result is 1.
        /// </summary>
        public int CheckPartecipantsToSyncAutobeep(string cod_Azi, string cod_Inc)
        {
            lock (locker)
            {
                int t = 0;

                IEnumerable<EventoPartecipanti> sl = this.GetItems(cod_Azi, cod_Inc);

                if (sl != null)
                {
                    IEnumerable<Guid?> eventiAutobeepSynced = sl.Where(p => p.SINCRONIZZATO_IL != null).Select(p => p.COD_EVENTO).Distinct();

                    if (eventiAutobeepSynced != null)
                    {
                        t = sl.Where(p => p.SINCRONIZZATO_IL == null && !eventiAutobeepSynced.Contains(p.COD_EVENTO)).Count();
                    }
                }

                return t;
            }
        }


        /// <summary>
        /// Same count limited to one event, so the result is either the number of pending rows or 0
        /// once any row there is synced. cod_Evento must have a value, because the cast throws when
        /// it is null.
        /// </summary>
        public int CheckPartecipantsToSyncAutobeep(string cod_Azi, Guid? cod_Evento, string cod_Inc)
        {
            lock (locker)
            {
                int t = 0;

                IEnumerable<EventoPartecipanti> sl = this.GetItems(cod_Azi, (Guid)cod_Evento, cod_Inc);

                if (sl != null)
                {
                    IEnumerable<Guid?> eventiAutobeepSynced = sl.Where(p => p.SINCRONIZZATO_IL != null).Select(p => p.COD_EVENTO).Distinct();

                    if (eventiAutobeepSynced != null)
                    {
                        t = sl.Where(p => p.SINCRONIZZATO_IL == null && !eventiAutobeepSynced.Contains(p.COD_EVENTO)).Count();
                    }
                }

                return t;
            }
        }


        /// <summary>
        /// Returns the number of inserted rows, or -1 if Insert threw; the exception is sent to
        /// Analytics and not rethrown.
        /// </summary>
        public int SaveItem(EventoPartecipanti item)
        {
            int rows = -1;

            lock (locker)
            {
                try
                {
                    rows = this.database.Insert(item);
                }

                catch (Exception ex)
                {
                    // send Exception to Analytics Service
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.critical);
                }
            }

            return rows;
        }

        /// <summary>
        /// Returns the updated row count, or -1 after a failure that is logged to Analytics.
        /// </summary>
        public int UpdateItem(ref EventoPartecipanti item)
        {
            int rows = -1;

            lock (locker)
            {
                try
                {
                    rows = this.database.Update(item);
                }

                catch (Exception ex)
                {
                    // send Exception to Analytics Service
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.critical);
                }
            }

            return rows;
        }

        /// <summary>
        /// Returns the total of rows updated, or -1 if UpdateAll threw.
        /// </summary>
        public int UpdateItems(IEnumerable<EventoPartecipanti> items)
        {
            int rows = -1;

            lock (locker)
            {
                try
                {
                    rows = this.database.UpdateAll(items);
                }

                catch (Exception ex)
                {
                    // send Exception to Analytics Service
                    Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.critical);
                }
            }

            return rows;
        }

        /// <summary>
        /// Re-reads the stored row by its keys and stamps that copy, so the passed item's own
        /// SINCRONIZZATO_IL is left unchanged.
        /// </summary>
        public int UpdateSyncDateTimeItem(EventoPartecipanti item)
        {
            int rows = -1;

            lock (locker)
            {
                try
                {
                    // The cast throws if COD_EVENTO is null; the catch below logs it together with
                    // the keys, and the method returns -1.
                    EventoPartecipanti itemUpd = this.GetItem(item.COD_AZI, (Guid)item.COD_EVENTO, item.COD_INC);

                    if (itemUpd != null)
                    {
                        // Local time of the device, not UTC.
                        itemUpd.SINCRONIZZATO_IL = DateTime.Now;
                        // rows stays -1 when no stored row matches, so callers cannot tell a
                        // missing row from a failure.
                        rows = this.database.Update(itemUpd);
                    }
                }

                catch (Exception ex)
                {
                    // send Exception to Analytics Service
                    Analytics.Track("item.COD_AZI: " + item.COD_AZI + "item.COD_EVENTO: " + item.COD_EVENTO.ToString() + "item.COD_INC" + item.COD_INC + "\n" + " e.Message: " + ex.Message, ex.Source, ex.StackTrace, AnalyticsTrack.SDK.Enums.AnalyticsLevels.critical);
                }
            }

            return rows;
        }

        /// <summary>
        /// Deletes by the item's primary key; unlike the other write methods there is no catch, so
        /// exceptions reach the caller.
        /// </summary>
        public int DeleteItem(EventoPartecipanti item)
        {
            lock (locker)
            {
                return this.database.Delete(item);
            }
        }
    }
}
