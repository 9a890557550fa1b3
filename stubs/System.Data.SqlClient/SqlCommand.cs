// Stand-in for System.Data.SqlClient.SqlCommand (SQL Server): runs its text through Microsoft.Data.Sqlite.
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlCommand
    {
        internal readonly SqliteCommand Inner;
        private readonly SqlParameterCollection parameters;

        internal SqlCommand(SqliteCommand inner)
        {
            Inner = inner;
            parameters = new SqlParameterCollection(inner.Parameters);
        }

        public string CommandText
        {
            get { return Inner.CommandText; }
            set { Inner.CommandText = value; }
        }

        public SqlParameterCollection Parameters
        {
            get { return parameters; }
        }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        // The rows are read at once and the SQLite reader closed, so that no open SQLite reader
        // locks the file against later writes; with CloseConnection, closing the returned reader
        // closes the connection.
        public SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteDataReader reader = Inner.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
            }
            return new SqlDataReader(rows, (behavior & CommandBehavior.CloseConnection) != 0 ? Inner.Connection : null);
        }
    }
}
