/*
 * Upgrade step built on Migration, passing the given SQLite connection to the base constructor.
 */
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    public class Upgrade_01_to_02 : Migration
    {
        public Upgrade_01_to_02(SQLiteConnection db)
            : base(db)
        {
        }

        public override void Up()
        {
        }
    }
}
