/*
 * The connection string is read into a static field on first use. The static ExecuteSqlIn wraps a
 * ToOracleObj, whose connection must be opened by InitDB before ExecuteSqlIn and closed by CloseDB
 * afterwards. Its statement lists commit or roll back as a whole, and errors go to the Oracle log
 * through AddLog.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace SystemModel.DisposeModel
{
    /// <summary>
    /// Runs SQL on the hospital database named by the connection string "HisDB": each call on a
    /// connection of its own. Failures are logged and answered with null or -1.
    /// </summary>
    public class ToOracle
    {
        private static string connectionString;

        public static void InitDB()
        {
            connectionString = ConfigurationManager.ConnectionStrings["HisDB"].ConnectionString;
        }

        internal static OracleConnection Open()
        {
            // Callers that never called InitDB still get the configured string loaded on first
            // open.
            if (connectionString == null)
            {
                InitDB();
            }
            OracleConnection connection = new OracleConnection(connectionString);
            connection.Open();
            return connection;
        }

        public static DataTable ExecuteSqlToDT(string sql)
        {
            try
            {
                using (OracleConnection connection = Open())
                using (OracleDataAdapter adapter = new OracleDataAdapter(new OracleCommand(sql, connection)))
                {
                    DataTable table = new DataTable();
                    adapter.Fill(table);
                    // The rows are already in the table when the using blocks close the
                    // connection, so the caller keeps them.
                    return table;
                }
            }
            catch (Exception ex)
            {
                AddLog.AddTxt(sql + Environment.NewLine + ex, "SQL错误", "Oracle");
                return null;
            }
        }

        public static int ExecuteSqlIn(string sql)
        {
            return ExecuteSqlIn(new List<string> { sql });
        }

        public static int ExecuteSqlIn(List<string> sqls)
        {
            ToOracleObj obj = new ToOracleObj();
            // InitDB runs outside the try, so an error opening the connection reaches the caller
            // instead of becoming -1. Once the connection is open, finally closes it whatever
            // ExecuteSqlIn returns.
            obj.InitDB();
            try
            {
                return obj.ExecuteSqlIn(sqls);
            }
            finally
            {
                obj.CloseDB();
            }
        }
    }

    /// <summary>One connection held open between InitDB and CloseDB; ExecuteSqlIn runs in one transaction.</summary>
    public class ToOracleObj
    {
        private OracleConnection connection;

        public void InitDB()
        {
            connection = ToOracle.Open();
        }

        public int ExecuteSqlIn(string sql)
        {
            return ExecuteSqlIn(new List<string> { sql });
        }

        /// <summary>The rows affected by all statements, or -1 after a rollback on failure.</summary>
        public int ExecuteSqlIn(List<string> sqls)
        {
            OracleTransaction transaction = connection.BeginTransaction();
            // Holds the statement being run, so the log names the one that failed.
            string current = null;
            try
            {
                // Sums the ExecuteNonQuery counts: statements touching 3 and 0 rows return 3. A
                // return of 0 means success with no rows, not failure.
                int rows = 0;
                foreach (string sql in sqls)
                {
                    current = sql;
                    OracleCommand command = new OracleCommand(sql, connection);
                    command.Transaction = transaction;
                    rows += command.ExecuteNonQuery();
                }
                transaction.Commit();
                return rows;
            }
            catch (Exception ex)
            {
                // Rolling back also undoes the earlier statements of the list, so the list applies
                // all or nothing.
                transaction.Rollback();
                AddLog.AddTxt(current + Environment.NewLine + ex, "SQL错误", "Oracle");
                return -1;
            }
        }

        public void CloseDB()
        {
            // Requires InitDB first, because connection is null until then.
            connection.Close();
        }
    }
}
