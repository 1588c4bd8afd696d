// Part of the stand-in for the Oracle database server: reads Oracle SQL text for the MariaDB side. It finds the
// :name placeholders, and turns into MariaDB's form only what MariaDB's Oracle mode and its stored functions
// (stubs/oracle-db/oracle-builtins.sql) cannot take as it is.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Oracle.ManagedDataAccess.Client
{
    internal static class OracleSql
    {
        // Column aliases that Oracle allows and MariaDB reserves (type names), quoted.
        private static readonly Regex ReservedAlias = new Regex(@"\bas\s+(int1|int2|int3|int4|int8)\b", RegexOptions.IgnoreCase);

        internal static string ToMariaDb(string sql)
        {
            return ReservedAlias.Replace(sql, m => "as \"" + m.Groups[1].Value + "\"");
        }

        /// <summary>Start, length and name of each :name placeholder outside quotes and comments.</summary>
        internal static IEnumerable<(int start, int length, string name)> Placeholders(string sql)
        {
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '"')
                {
                    int end = sql.IndexOf(c, i + 1);
                    i = end < 0 ? sql.Length : end;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    i = end < 0 ? sql.Length : end;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2);
                    i = end < 0 ? sql.Length : end + 1;
                }
                else if (c == ':' && i + 1 < sql.Length && IsNameChar(sql[i + 1]) && (i == 0 || sql[i - 1] != ':'))
                {
                    int end = i + 1;
                    while (end < sql.Length && IsNameChar(sql[end])) end++;
                    yield return (i, end - i, sql.Substring(i + 1, end - i - 1));
                    i = end - 1;
                }
            }
        }

        private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';
    }
}
