// Stand-in for System.Data.SqlClient.SqlDataReader (SQL Server): walks the rows that a
// SQLite query returned; SQLite gives integers as long.
using System.Collections.Generic;

namespace System.Data.SqlClient
{
    public class SqlDataReader
    {
        private readonly List<object[]> rows;
        private int current = -1;

        internal SqlDataReader(List<object[]> rows)
        {
            this.rows = rows;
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
    }
}
