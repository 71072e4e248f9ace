using System;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
#if NETCOREAPP
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite.EF6;
#endif

// The database folder is one setting for the whole test run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TourManager.Tests.Data
{
    /// <summary>
    /// Opens a new, empty TalvevoDb for a test: the connection string in App.config names a file
    /// under |DataDirectory|, which this points at a new folder.
    /// </summary>
    public static class TestDatabase
    {
#if NETCOREAPP
        /// <summary>
        /// .NET has no system.data config section: EF6 gets the SQLite provider here.
        /// </summary>
        private class SQLiteConfiguration : DbConfiguration
        {
            public SQLiteConfiguration()
            {
                // The provider's own service lookup calls into a newer System.Data.SQLite than 1.0.111,
                // so its services are taken from the instance that EF's configuration loading uses.
                var services = (DbProviderServices)typeof(SQLiteProviderFactory).Assembly
                    .GetType("System.Data.SQLite.EF6.SQLiteProviderServices")
                    .GetField("Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                    .GetValue(null);
                SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
                SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
                SetProviderServices("System.Data.SQLite", services);
                SetProviderServices("System.Data.SQLite.EF6", services);
            }
        }

        static TestDatabase()
        {
            // What the binding redirect in App.config does on .NET Framework: the EF6 provider asks
            // for System.Data.SQLite 1.0.115.5 and gets 1.0.111.
            System.Runtime.Loader.AssemblyLoadContext.Default.Resolving += (context, name) =>
                name.Name == "System.Data.SQLite" ? typeof(SQLiteConnection).Assembly : null;
            DbConfiguration.SetConfiguration(new SQLiteConfiguration());
        }

#endif
        /// <summary>
        /// Why no database can open here, or null where one can.
        /// </summary>
        public static readonly string UnavailableReason = FindUnavailableReason();

        public static void UseNewDatabase()
        {
            var folder = Path.Combine(Path.GetTempPath(), "TalvevoDbTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
            // EF runs the initializer once per connection string and process; the new file needs it
            // again.
            using (var db = new Database.TalvevoDb())
            {
                db.Database.Initialize(true);
            }
        }

        private static string FindUnavailableReason()
        {
            try
            {
                using (var connection = new SQLiteConnection("Data Source=:memory:"))
                {
                    connection.Open();
                }
                return null;
            }
            catch (Exception e)
            {
                return $"SQLite's native part (SQLite.Interop) does not load on this machine ({RuntimeInformation.ProcessArchitecture}; it exists for x86/x64 only): {e.GetBaseException().Message}";
            }
        }
    }

    /// <summary>
    /// A test that needs the database: skipped, with the reason, where SQLite cannot load.
    /// </summary>
    public sealed class DatabaseFactAttribute : FactAttribute
    {
        public DatabaseFactAttribute()
        {
            Skip = TestDatabase.UnavailableReason;
        }
    }
}
