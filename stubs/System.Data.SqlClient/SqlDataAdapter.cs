// Stand-in for System.Data.SqlClient.SqlDataAdapter (SQL Server): fills a DataSet's table
// "Table" from the rows of its SQLite select command.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlDataAdapter : DataAdapter
    {
        public SqlCommand SelectCommand { get; set; }

        public override int Fill(DataSet dataSet)
        {
            using (SqliteDataReader reader = SelectCommand.Inner.ExecuteReader())
            {
                return Fill(dataSet, "Table", reader, 0, 0);
            }
        }
    }
}
