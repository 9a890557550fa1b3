// Stand-in for System.Data.SqlClient.SqlDataReader (SQL Server): walks the rows that a
// SQLite query returned; SQLite gives integers as long.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlDataReader : IDisposable
    {
        private readonly List<object[]> rows;
        private readonly SqliteConnection connection;
        private int current = -1;

        internal SqlDataReader(List<object[]> rows, SqliteConnection connection)
        {
            this.rows = rows;
            this.connection = connection;
        }

        public bool Read()
        {
            current++;
            return current < rows.Count;
        }

        public string GetString(int i)
        {
            return (string)rows[current][i];
        }

        public int GetInt32(int i)
        {
            return checked((int)(long)rows[current][i]);
        }

        // Closes the connection too when the command ran with CommandBehavior.CloseConnection.
        public void Close()
        {
            connection?.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
