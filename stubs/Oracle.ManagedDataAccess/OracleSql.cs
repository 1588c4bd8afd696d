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

        // FROM t1 a1, t2 a2 ... WHERE: a comma join list that (+) outer joins may refer to.
        private static readonly Regex CommaFrom = new Regex(@"\bfrom\s+((?:[\w.]+\s+\w+\s*,\s*)+[\w.]+\s+\w+)\s+where\s", RegexOptions.IgnoreCase);
        private static readonly Regex OuterColumn = new Regex(@"(\w+)\.\w+\s*\(\+\)");

        // TO_CHAR(x) with no format: Oracle's text of a number, which MariaDB's TO_CHAR does not give.
        private static readonly Regex PlainToChar = new Regex(@"\bto_char\s*\(\s*([\w.]+)\s*\)", RegexOptions.IgnoreCase);

        internal static string ToMariaDb(string sql)
        {
            sql = ReservedAlias.Replace(sql, m => "as \"" + m.Groups[1].Value + "\"");
            sql = PlainToChar.Replace(sql, "CAST($1 AS CHAR)");
            while (sql.Contains("(+)"))
            {
                string joined = OuterJoins(sql);
                if (joined == sql) break;
                sql = joined;
            }
            return sql;
        }

        /// <summary>Turns the (+) conditions of the first comma join list that has any into LEFT JOINs.</summary>
        private static string OuterJoins(string sql)
        {
            foreach (Match from in CommaFrom.Matches(sql))
            {
                int start = from.Index + from.Length, end = WhereEnd(sql, start);
                var kept = new List<string>();
                var joins = new Dictionary<string, List<string>>(System.StringComparer.OrdinalIgnoreCase);
                foreach (string condition in Conditions(sql.Substring(start, end - start)))
                {
                    Match outer = OuterColumn.Match(condition);
                    if (!outer.Success) { kept.Add(condition); continue; }
                    string alias = outer.Groups[1].Value;
                    if (!joins.ContainsKey(alias)) joins[alias] = new List<string>();
                    joins[alias].Add(condition.Replace("(+)", ""));
                }
                if (joins.Count == 0) continue;
                var tables = new List<string>();
                var outerTables = new List<string>();
                foreach (string table in from.Groups[1].Value.Split(','))
                {
                    string alias = table.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries)[1];
                    if (joins.ContainsKey(alias)) outerTables.Add(" LEFT JOIN " + table.Trim() + " ON " + string.Join(" AND ", joins[alias]));
                    else tables.Add(table.Trim());
                }
                return sql.Substring(0, from.Index) + "from " + string.Join(", ", tables) + string.Concat(outerTables)
                    + (kept.Count > 0 ? " where " + string.Join(" and ", kept) : "") + " " + sql.Substring(end);
            }
            return sql;
        }

        /// <summary>Where the WHERE clause starting at <paramref name="start"/> ends: a bracket it did not open,
        /// or UNION, ORDER BY or GROUP BY outside brackets.</summary>
        private static int WhereEnd(string sql, int start)
        {
            int depth = 0;
            for (int i = start; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') { int close = sql.IndexOf('\'', i + 1); i = close < 0 ? sql.Length : close; }
                else if (c == '(') depth++;
                else if (c == ')' && --depth < 0) return i;
                else if (depth == 0 && Regex.IsMatch(sql.Substring(i), @"^\b(union|order\s+by|group\s+by)\b", RegexOptions.IgnoreCase)
                    && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]))) return i;
            }
            return sql.Length;
        }

        /// <summary>The conditions joined by AND outside brackets (the AND of a BETWEEN stays in its condition).</summary>
        private static List<string> Conditions(string where)
        {
            var parts = new List<string>();
            int depth = 0, last = 0;
            bool between = false;
            for (int i = 0; i < where.Length; i++)
            {
                char c = where[i];
                if (c == '\'') { int close = where.IndexOf('\'', i + 1); i = close < 0 ? where.Length : close; continue; }
                if (c == '(') depth++;
                else if (c == ')') depth--;
                if (depth != 0 || (i > 0 && char.IsLetterOrDigit(where[i - 1]))) continue;
                if (string.Compare(where, i, "between", 0, 7, true) == 0) between = true;
                else if (string.Compare(where, i, "and", 0, 3, true) == 0 && i + 3 < where.Length && char.IsWhiteSpace(where[i + 3]))
                {
                    if (between) { between = false; continue; }
                    parts.Add(where.Substring(last, i - last).Trim());
                    last = i + 3;
                }
            }
            parts.Add(where.Substring(last).Trim());
            return parts.FindAll(p => p.Length > 0);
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
