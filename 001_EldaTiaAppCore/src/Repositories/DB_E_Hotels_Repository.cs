/*
 * Reads and writes Hotels rows on the SQLite connection that ApplicationDataContext hands out when
 * the repository is built. Every method that touches the connection holds one static lock, which
 * all instances of this class share. The active-hotel query left-joins HotelsAttivazioni on
 * COD_AZI and COD_HOTEL. It keeps visible hotels whose activation window, tested by
 * CompareDateTimeInterval, contains the event date, and orders them by NOME. SaveItem picks Update
 * or Insert from the key codes, while SaveItemForced always uses InsertOrReplace.
 * CreateDefaultHotel only builds an object in memory.
 */
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Utilities;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using EldaTia.App.Core.Models;
using AnalyticsTrack.SDK.Enums;

namespace EldaTia.App.Core.Repositories
{
    public class DB_E_Hotels_Repository
    {
        /// <summary>
        /// Static, so every DB_E_Hotels_Repository instance waits on the same lock object, even
        /// when each holds its own connection reference.
        /// </summary>
        private static object locker = new object();
        private SQLiteConnection database;

        public DB_E_Hotels_Repository()
        {
            lock (locker)
            {
                database = ApplicationDataContext.Instance.GetDB();
            }
        }

        public IEnumerable<Hotels> GetItems()
        {
            lock (locker)
            {
                return (from i in database.Table<Hotels>() select i);
            }
        }

        public IEnumerable<Hotels> GetActiveHotelsItems(DateTime eventDate)
        {
            lock (locker)
            {
                // The left join yields a null hotelAtt for hotels without an activation row; such
                // hotels are skipped before the where clause reads its fields, so each listed hotel
                // has a matching HotelsAttivazioni row.
                return ((from hotel in database.Table<Hotels>()
                         join hotelAtt in database.Table<HotelsAttivazioni>()
                         on new { hotel.COD_AZI, hotel.COD_HOTEL } equals new { hotelAtt.COD_AZI, hotelAtt.COD_HOTEL } into JoinedTable
                         from hotelAtt in JoinedTable.DefaultIfEmpty()
                         where (hotelAtt != null && CompareDateTimeInterval(eventDate, hotelAtt.DATA_ATTIVAZIONE, hotelAtt.DATA_DISATTIVAZIONE) && hotel.VISIBILE)
                         orderby hotel.NOME
                         select hotel));
            }
        }

        /// <summary>
        /// The window is half-open: the event date counts when it is on or after activation and
        /// strictly before deactivation, and a null deactivation leaves the window open. Example:
        /// with activation at T and deactivation at T plus one day, an event exactly at T gives
        /// Compare 0 and passes, while an event at T plus one day gives Compare 0 on the end bound,
        /// which is not below 0, so it fails.
        /// </summary>
        bool CompareDateTimeInterval(DateTime eventDate, DateTime dataAttivazione, DateTime? dataDisattivazione)
        {
            bool toRet = false;
            if (dataDisattivazione.HasValue)
            {
                toRet = (DateTime.Compare(eventDate, dataAttivazione) >= 0 && DateTime.Compare(eventDate, dataDisattivazione.Value) < 0);
            }
            else
            {
                toRet = (DateTime.Compare(eventDate, dataAttivazione) >= 0);
            }
            return toRet;
        }

        public Hotels GetItem(string cod_Azi, string cod_Hotel)
        {
            lock (locker)
            {
                // FirstOrDefault returns null when no hotel matches both codes.
                return (from i in database.Table<Hotels>() where i.COD_AZI == cod_Azi && i.COD_HOTEL == cod_Hotel select i).FirstOrDefault();
            }
        }

        public int InsertAllItem(List<Hotels> items)
        {
            lock (locker)
            {
                return database.InsertAll(items);
            }
        }

        public int InsertItem(Hotels item)
        {
            lock (locker)
            {
                return database.Insert(item);
            }
        }
        public int SaveItem(Hotels item)
        {
            lock (locker)
            {
                // When both codes are filled the row is updated by the model's primary key, and
                // the count of changed rows is returned. When either code is null or empty the
                // item is inserted as it is.
                if (!string.IsNullOrEmpty(item.COD_AZI) && !string.IsNullOrEmpty(item.COD_HOTEL))
                {
                    return database.Update(item);
                }
                else
                {
                    return database.Insert(item);
                }
            }
        }

        public int SaveItemForced(Hotels item)
        {
            lock (locker)
            {
                // Replaces a row with the same primary key, or adds one when none exists, so it
                // stores the hotel whether or not it was saved before.
                return database.InsertOrReplace(item);                
            }
        }

        public int DeleteItem(Hotels item)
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
                // Removes every Hotels row and returns how many were deleted.
                return database.DeleteAll<Hotels>();
            }
        }

        /// <summary>
        /// The hotel is not stored here; the caller must pass it to InsertItem, SaveItem or
        /// SaveItemForced to persist it.
        /// </summary>
        public Hotels CreateDefaultHotel(string codAzi, string codHotel, string description)
        {
            Hotels hotel = new Hotels()
            {
                COD_AZI = codAzi,
                COD_HOTEL = codHotel,
                NOME = description
            };

            return hotel;
        }
    }
}
