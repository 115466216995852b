// Stand-in for Oracle.ManagedDataAccess.Client: no Oracle server or net48 Oracle client can be had
// here, so these classes hand the work to MySqlConnector on MariaDB, with every connection in
// sql_mode 'ORACLE,EMPTY_STRING_IS_NULL'. Only the classes and members that the service's own
// ToOracle and ToOracleObj call are here.
// Oracle SQL that neither that mode nor stubs/oracle-functions.sql takes is translated by
// OracleCommand.Translate; each translation:
//   - owner.seq.nextval / owner.seq.currval: the schema owner is dropped (one database here);
//   - to_date(column) with no format: the column (a DATE read back as a DATE);
//   - TO_CHAR(x) with one plain argument (a number such as seq.nextval; MariaDB's TO_CHAR takes
//     only dates and strings): CAST(x AS CHAR);
//   - an ideographic (full-width) space U+3000 outside a quoted literal becomes a plain space:
//     Oracle reads it as white space, MariaDB as a syntax error;
//   - a last select item seq.nextval without alias is named NEXTVAL, as Oracle names it;
//   - to_char(number, '000000') becomes concat(' ', lpad(number, 6, '0')), as Oracle prints it.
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
            char[] text = sql.ToCharArray();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\'')
                {
                    quoted = !quoted;
                }
                else if (text[i] == '\u3000' && !quoted)
                {
                    text[i] = ' ';
                }
            }
            sql = new string(text);
            sql = Regex.Replace(sql, @"\b\w+\.(\w+\.(nextval|currval))\b", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(\w+\.(nextval))(\s+from\b)", "$1 $2$3", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bto_char\(\s*([\w.]+)\s*,\s*'(0+)'\s*\)",
                m => "concat(' ', lpad(" + m.Groups[1].Value + ", " + m.Groups[2].Value.Length + ", '0'))", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bto_date\(\s*(\w+)\s*\)", "$1", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bTO_CHAR\s*\(\s*([^(),']+?)\s*\)", "CAST($1 AS CHAR)", RegexOptions.IgnoreCase);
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
