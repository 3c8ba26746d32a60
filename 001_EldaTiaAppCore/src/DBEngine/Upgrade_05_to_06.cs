/*
 * Upgrade step built on Migration that passes its SQLite connection to the base constructor.
 */
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    public class Upgrade_05_to_06 : Migration
    {
        public Upgrade_05_to_06(SQLiteConnection db)
            : base(db)
        {
        }

        public override void Up()
        {
        }
    }
}
