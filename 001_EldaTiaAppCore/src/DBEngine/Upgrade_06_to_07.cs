/*
 * Upgrade step derived from Migration, handing the given SQLite connection to the base
 * constructor.
 */
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    public class Upgrade_06_to_07 : Migration
    {
        public Upgrade_06_to_07(SQLiteConnection db)
            : base(db)
        {
        }

        public override void Up()
        {
        }
    }
}
