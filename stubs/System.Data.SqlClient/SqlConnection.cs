// Stand-in for System.Data.SqlClient.SqlConnection (SQL Server), which cannot run here.
// The database that the connection string names is a SQLite file: the one that the
// environment variable STUDENTSYS_DB names, else "<database>.db" in the working directory.
using System;
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection
    {
        private readonly SqliteConnection inner;

        public SqlConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            string file = Environment.GetEnvironmentVariable("STUDENTSYS_DB");
            if (string.IsNullOrEmpty(file))
            {
                file = builder["database"] + ".db";
            }
            inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file }.ToString());
        }

        public void Open()
        {
            inner.Open();
        }

        public void Close()
        {
            inner.Close();
        }

        public SqlCommand CreateCommand()
        {
            return new SqlCommand(inner.CreateCommand());
        }
    }
}
