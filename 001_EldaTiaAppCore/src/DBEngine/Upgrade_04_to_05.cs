/*
 * Upgrade step built on Migration, passing the given SQLite connection to the base constructor.
 */
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    public class Upgrade_04_to_05 : Migration
    {
        public Upgrade_04_to_05(SQLiteConnection db)
            : base(db)
        {
        }

        public override void Up()
        {
        }
    }
}
