using System;
using System.IO;
using StudentSYS.ClassLibrary;
using Xunit;

// STUDENTSYS_DB is process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StudentSYS.Tests
{
    // Each test gets a new SQLite file made from the library's student.sql through DBConn.
    public abstract class FreshDatabase : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "studentsys-" + Guid.NewGuid().ToString("N") + ".db");

        protected FreshDatabase()
        {
            Environment.SetEnvironmentVariable("STUDENTSYS_DB", file);
            new DBConn().Update(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "student.sql")));
        }

        public void Dispose()
        {
            File.Delete(file);
        }
    }
}
