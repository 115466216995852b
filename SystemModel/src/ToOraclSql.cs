/*
 * Collects columns, values, SET items and WHERE conditions in lists that GetInsert and GetUpdate
 * join into one statement. Nothing clears the lists, so one instance builds one statement.
 */
using System.Collections.Generic;

namespace SystemModel.DisposeModel
{
    /// <summary>
    /// Builds one INSERT or UPDATE statement. Kinds "0" and "1" are values written as quoted text
    /// with ' doubled; kinds "2" and "3" are SQL expressions written as they are.
    /// </summary>
    public class ToOraclSql
    {
        private string tableName;
        private readonly List<string> columns = new List<string>();
        private readonly List<string> values = new List<string>();
        private readonly List<string> sets = new List<string>();
        private readonly List<string> wheres = new List<string>();

        public void SetTableName(string name)
        {
            tableName = name;
        }

        public void SetInsert(string column, string value, string kind)
        {
            columns.Add(column);
            values.Add(ToSql(value, kind));
        }

        public string GetInsert()
        {
            return "insert into " + tableName + " (" + string.Join(",", columns) + ") values (" + string.Join(",", values) + ")";
        }

        public void SetUpdate(string column, string value, string kind)
        {
            sets.Add(column + "=" + ToSql(value, kind));
        }

        public void SetWhere(string column, string value, string op, string kind)
        {
            // op is written as given, so SetWhere("id", "5", "=", "0") adds id = '5'.
            wheres.Add(column + " " + op + " " + ToSql(value, kind));
        }

        public string GetUpdate()
        {
            // With no SetWhere call the where clause is left off, and the statement updates every
            // row of the table.
            return "update " + tableName + " set " + string.Join(",", sets) + (wheres.Count > 0 ? " where " + string.Join(" and ", wheres) : "");
        }

        private static string ToSql(string value, string kind)
        {
            // Any kind but "2" or "3", null included, is quoted: O'Brien becomes 'O''Brien', and a
            // null value becomes ''.
            return kind == "2" || kind == "3" ? value : "'" + (value ?? "").Replace("'", "''") + "'";
        }
    }
}
