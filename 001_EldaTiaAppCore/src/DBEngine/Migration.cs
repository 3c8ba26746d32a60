/*
 * Base for upgrade steps that keeps the given SQLite connection for each Up override.
 */
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    public abstract class Migration
    {
        protected SQLiteConnection Database;

        public abstract void Up();
        public Migration(SQLiteConnection db)
        {
            this.Database = db;
        }
    }
}
