/*
 * SQLite row in SyncObjects recording when an entity was last synchronized and a summary of that
 * run.
 */
using SQLite;
using System;
using System.Diagnostics;

namespace EldaTia.App.Core.DataModels
{
    [Table("SyncObjects")]
    [DebuggerStepThrough]
    public class SyncObject
    {
        public enum SyncDirection
        {
            Full = 0,       // Pull + Push
            PullOnly = 1,   // Solo Pull
            PushOnly = 2    // Solo Push
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// The unique index permits at most one row per entity name.
        /// </summary>
        [Indexed(Unique = true)]
        public string EntityName { get; set; } = "";
        public DateTime? LastSync { get; set; }
        public string LastSummary { get; set; } = "";
    }
}
