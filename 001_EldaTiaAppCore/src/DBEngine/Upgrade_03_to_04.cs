/*
 * Upgrade step derived from Migration, handing the given SQLite connection to the base
 * constructor.
 */
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    public class Upgrade_03_to_04 : Migration
    {
        public Upgrade_03_to_04(SQLiteConnection db)
            : base(db)
        {
        }

        public override void Up()
        {
        }
    }
}
