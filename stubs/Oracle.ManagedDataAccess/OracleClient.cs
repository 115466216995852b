// Stand-in for Oracle.ManagedDataAccess.Client: no Oracle server or net48 Oracle client can be had
// here, so these classes hand the work to MySqlConnector on MariaDB, with every connection in
// sql_mode 'ORACLE,EMPTY_STRING_IS_NULL'. Only the classes and members that the service's own
// ToOracle and ToOracleObj call are here.
// Oracle SQL that neither that mode nor stubs/oracle-functions.sql takes is translated by
// OracleCommand.Translate; each translation:
//   - a full-width space (U+3000) outside quoted text becomes a plain space, as Oracle reads it;
//   - owner.sequence.nextval loses its owner (the stand-in has one schema);
//   - a last select item sequence.nextval without alias is named NEXTVAL, as Oracle names it;
//   - to_char(value, '000000') of a number becomes ' ' || lpad(value, 6, '0'), as Oracle prints it.
using System;
using System.Data;
using System.Text;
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
            if (sql == null)
            {
                return sql;
            }
            StringBuilder text = new StringBuilder(sql.Length);
            bool quoted = false;
            foreach (char c in sql)
            {
                if (c == '\'')
                {
                    quoted = !quoted;
                }
                text.Append(c == '\u3000' && !quoted ? ' ' : c);
            }
            sql = Regex.Replace(text.ToString(), @"\b\w+\.(\w+\.nextval)\b", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(\w+\.(nextval))(\s+from\b)", "$1 $2$3", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bto_char\(\s*([\w.]+)\s*,\s*'(0+)'\s*\)",
                m => "concat(' ', lpad(" + m.Groups[1].Value + ", " + m.Groups[2].Value.Length + ", '0'))", RegexOptions.IgnoreCase);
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
