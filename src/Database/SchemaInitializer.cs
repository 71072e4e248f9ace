using System.Data.Entity;
using System.IO;
using System.Linq;

namespace Database
{
    /// <summary>
    /// The SQLite provider cannot create a database, so a database without tables gets the schema
    /// that ships with this assembly (Schema.sql).
    /// </summary>
    public class SchemaInitializer : IDatabaseInitializer<TalvevoDb>
    {
        public void InitializeDatabase(TalvevoDb context)
        {
            var tableCount = context.Database.SqlQuery<long>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'").Single();
            if (tableCount > 0)
            {
                return;
            }

            using (var stream = typeof(SchemaInitializer).Assembly.GetManifestResourceStream("Database.Schema.sql"))
            using (var reader = new StreamReader(stream))
            {
                context.Database.ExecuteSqlCommand(reader.ReadToEnd());
            }
        }
    }
}
