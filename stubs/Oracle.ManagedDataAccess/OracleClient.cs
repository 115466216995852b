// Stand-in for Oracle.ManagedDataAccess.Client: no Oracle server or net48 Oracle client can be had
// here, so these classes hand the work to MySqlConnector on MariaDB, with every connection in
// sql_mode 'ORACLE,EMPTY_STRING_IS_NULL'. Only the classes and members that the service's own
// ToOracle and ToOracleObj call are here.
// Oracle SQL that neither that mode nor stubs/oracle-functions.sql takes is translated by
// OracleCommand.Translate; each translation:
//   - schema.sequence.nextval/currval drops the schema (the stand-in has one schema), e.g.
//     outpadm.visit_no.nextval becomes visit_no.nextval.
//   - TO_CHAR with one argument (MariaDB's takes no number) becomes CAST(argument AS CHAR).
using System;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        public OracleConnection(string connectionString)
        {
            Inner = new MySqlConnection(connectionString);
        }

        public void Open()
        {
            Inner.Open();
            using (MySqlCommand mode = new MySqlCommand("set sql_mode='ORACLE,EMPTY_STRING_IS_NULL'", Inner))
            {
                mode.ExecuteNonQuery();
            }
        }

        public OracleTransaction BeginTransaction()
        {
            return new OracleTransaction(Inner.BeginTransaction());
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class OracleTransaction : IDisposable
    {
        internal readonly MySqlTransaction Inner;

        internal OracleTransaction(MySqlTransaction inner)
        {
            Inner = inner;
        }

        public void Commit()
        {
            Inner.Commit();
        }

        public void Rollback()
        {
            Inner.Rollback();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class OracleCommand : IDisposable
    {
        internal readonly MySqlCommand Inner;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            Inner = new MySqlCommand(Translate(commandText), connection.Inner);
        }

        public OracleTransaction Transaction
        {
            set { Inner.Transaction = value == null ? null : value.Inner; }
        }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }

        private static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\b\w+\.(\w+\.(nextval|currval))\b", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bto_char\s*\(([^(),']+(\([^()]*\))?[^(),']*)\)", "cast($1 as char)", RegexOptions.IgnoreCase);
            return sql;
        }
    }

    public sealed class OracleDataAdapter : IDisposable
    {
        private readonly MySqlDataAdapter inner;

        public OracleDataAdapter(OracleCommand command)
        {
            inner = new MySqlDataAdapter(command.Inner);
        }

        public int Fill(DataTable table)
        {
            return inner.Fill(table);
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }
}
