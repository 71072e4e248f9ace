using System;
using System.Data.SQLite;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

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
        /// <summary>
        /// Why no database can open here, or null where one can.
        /// </summary>
        public static readonly string UnavailableReason = FindUnavailableReason();

        public static void UseNewDatabase()
        {
            var folder = Path.Combine(Path.GetTempPath(), "TalvevoDbTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", folder);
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
