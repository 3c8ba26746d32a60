/*
 * Row recording a schema version, its save time and the serialized table schemas.
 */
using SQLite;
using System;

namespace EldaTia.App.Core.DBEngine
{
    public class MigrationModel
    {

        [PrimaryKey]
        public int Version { get; set; }

        public DateTime Time { get; set; }
        public string SerializeTypes { get; set; }

    }
}
