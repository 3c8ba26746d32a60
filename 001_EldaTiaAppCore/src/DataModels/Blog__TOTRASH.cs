using Newtonsoft.Json;
using SQLite;

namespace EldaTia.App.Core.DataModels
{
    /// <summary>
    /// Necessario [[Blog2]] per DB sqlite creato inp precedenza [[Blog]]
    /// </summary>
    [Table("Blog2")]
    public class Blog : BaseSyncEntity
    {
        /// <summary>
        /// Stored in table "Blog2" because an existing database already has a "Blog" table with a
        /// different shape.
        /// </summary>
        public int BlogId { get; set; }
        public string Url { get; set; }
        public int Rating { get; set; }

        public override string ToString()
        {
            return Url;
        }

        /// <summary>
        /// JSON round-trip copy. Fields marked JsonIgnore and ServerDateUpdated are not carried
        /// over.
        /// </summary>
        public Blog Clone()
        {
            var json = JsonConvert.SerializeObject(this);
            var result = JsonConvert.DeserializeObject<Blog>(json);
            return result;
        }
    }

	/// <summary>
	/// sqlite-net sample DDO entity class.
	/// Maps the old "Blog" table of databases created earlier; Blog itself is stored in "Blog2"
	/// because that table has a different shape.
	/// </summary>
	[Table("Blog")]
    public class Blog__TOTRASH
    {
        /// <summary>
        /// Still mapped to the old "Blog" table with an integer autoincrement key, unlike the Guid
        /// key of BaseEntity.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int BlogId { get; set; }
        public string Url { get; set; }
        public int Rating { get; set; }

        public override string ToString()
        {
            return Url;
        }
    }
}
