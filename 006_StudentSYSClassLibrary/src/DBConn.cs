/*
 * Wraps every database access the DAO classes make. Each call gets a new SqlConnection built from
 * one fixed connection string, runs one command, and returns a reader, a filled DataSet or a
 * changed-row flag. Readers keep their connection open until the caller disposes them. DataSet
 * queries and parameterized writes close the connection before returning. Param is the shared way
 * to bind values and turns null into an empty string.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;

namespace StudentSYS.ClassLibrary
{
    public class DBConn
    {
        /// <summary>
        /// SQLSserver数据库
        /// </summary>
        private string connstring = "server=(local);database=student;trusted_connection=true";


        public SqlConnection GetConnection()
        {
            // Returns a new, unopened connection on each call, and the calling method opens it
            // itself.
            SqlConnection conn = new SqlConnection(connstring);
            return conn;
        }

        public static SqlParameter Param(string name, object value)
        {
            // SqlParameter treats a null value as not supplied, so null is mapped to an empty
            // string instead. For example, a Course whose Term is null is stored with term set to
            // ''.
            return new SqlParameter(name, value ?? string.Empty);
        }

        /// <summary>
        ///该方法用于Select有一条或多条记录的查询
        /// </summary>
        public SqlDataReader SelectReader(string sql)
        {
            SqlDataReader dr = null;

            SqlConnection conn = GetConnection();
            conn.Open();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            // CommandBehavior.CloseConnection ties the connection to the reader. The caller must
            // close or dispose the returned reader, and that also closes the connection.
            dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            return dr;
        }

        public SqlDataReader SelectReader(string sql, SqlParameter[] parameters)
        {
            SqlDataReader dr = null;

            SqlConnection conn = GetConnection();
            conn.Open();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            // AddRange attaches the caller's own SqlParameter objects to this command.
            cmd.Parameters.AddRange(parameters);
            dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            return dr;
        }

        public DataSet SelectDataset(string sql)
        {
            DataSet ds = new DataSet();

            SqlDataAdapter da = new SqlDataAdapter();

            SqlConnection conn = GetConnection();
            // The adapter runs the command on this already open connection. The finally block
            // closes the connection whether Fill succeeds or throws, and an exception still
            // reaches the caller.
            conn.Open();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
            }
            finally
            {
                conn.Close();
            }

            return ds;
        }

        public DataSet SelectDataset(string sql, SqlParameter[] parameters)
        {
            DataSet ds = new DataSet();

            SqlDataAdapter da = new SqlDataAdapter();

            SqlConnection conn = GetConnection();
            conn.Open();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddRange(parameters);
            da.SelectCommand = cmd;
            try
            {
                da.Fill(ds);
            }
            finally
            {
                conn.Close();
            }

            return ds;
        }
        /// <summary>
        /// 该方法用于Insert和Delete
        /// </summary>
        public bool Update(string sql)
        {
            SqlConnection conn = null;
            bool issuccess = false;


            conn = GetConnection();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            conn.Open();

            // ExecuteNonQuery returns the number of affected rows. Zero, as when a delete or
            // update matches nothing, gives false, and any positive count gives true.
            int num = cmd.ExecuteNonQuery();
            if (num <= 0)
            {
                issuccess = false;
            }
            else
            {
                issuccess = true;
            }
            return issuccess;
        }

        public bool Update(string sql, SqlParameter[] parameters)
        {
            SqlConnection conn = null;
            bool issuccess = false;


            conn = GetConnection();
            SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            cmd.Parameters.AddRange(parameters);
            // The connection is opened only after the command text and parameters are in place.
            conn.Open();

            int num;
            try
            {
                num = cmd.ExecuteNonQuery();
            }
            finally
            {
                // Closing in finally releases the connection even when the statement throws, and
                // the exception still propagates. A write that fails in the database therefore
                // raises an exception rather than returning false.
                conn.Close();
            }
            // Example: an update matching two rows gives num = 2 and returns true, while one
            // matching no rows gives 0 and returns false.
            if (num <= 0)
            {
                issuccess = false;
            }
            else
            {
                issuccess = true;
            }
            return issuccess;
        }
    }
}
