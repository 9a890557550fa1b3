// Stand-in for System.Data.SqlClient.SqlParameter and SqlParameterCollection (SQL Server):
// each parameter becomes a Microsoft.Data.Sqlite parameter of the same name and value.
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlParameter
    {
        internal readonly SqliteParameter Inner;

        public SqlParameter(string parameterName, object value)
        {
            Inner = new SqliteParameter(parameterName, value);
        }
    }

    public class SqlParameterCollection
    {
        private readonly SqliteParameterCollection inner;

        internal SqlParameterCollection(SqliteParameterCollection inner)
        {
            this.inner = inner;
        }

        public void AddRange(SqlParameter[] values)
        {
            foreach (SqlParameter parameter in values)
            {
                inner.Add(parameter.Inner);
            }
        }
    }
}
