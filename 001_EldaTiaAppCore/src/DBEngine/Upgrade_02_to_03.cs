/*
 * Upgrade step built on Migration that passes its SQLite connection to the base constructor.
 */
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    public class Upgrade_02_to_03 : Migration
    {
        public Upgrade_02_to_03(SQLiteConnection db)
            : base(db)
        {
        }

        public override void Up()
        {
        }
    }
}
