/*
 * Rewrites a T-SQL batch into MariaDB statements with regular expressions: it strips comments,
 * turns the sysobjects view check into DROP VIEW IF EXISTS, drops dbo., maps SCOPE_IDENTITY to
 * LAST_INSERT_ID and splits at semicolons outside quotes and brackets.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    /// <summary>
    /// Turns a T-SQL batch into the MariaDB statements that do the same, as far as the program's
    /// SQL needs. MariaDB runs in MSSQL mode, so [bracketed] names, N'...' and {ts '...'} stay.
    /// </summary>
    public static class TSql
    {
        public static List<string> Translate(string batch)
        {
            // Only lines that start with -- are removed, unlike SQL Server, which also ends a
            // comment that follows code on a line.
            batch = Regex.Replace(batch, @"(?m)^\s*--.*$", "");
            batch = Regex.Replace(batch, @"(?is)\bif\s+exists\s*\(\s*select\s+\*\s+from\s+(?:dbo\.)?sysobjects\s+where\s+id\s*=\s*object_id\s*\(\s*N?'([^']*)'\s*\).*?\)\s*drop\s+view\s+\S+", "DROP VIEW IF EXISTS $1");
            batch = Regex.Replace(batch, @"(?i)(\[dbo\]|\bdbo)\.", "");
            batch = Regex.Replace(batch, @"(?i)CONVERT\s*\(\s*Int\s*,\s*SCOPE_IDENTITY\s*\(\s*\)\s*\)", "LAST_INSERT_ID()");
            // Statements that follow each other after a blank line, without a semicolon.
            batch = Regex.Replace(batch, @"\r?\n[ \t]*\r?\n(?=\s*(SELECT|INSERT|UPDATE|DELETE)\b)", ";\n", RegexOptions.IgnoreCase);

            List<string> statements = new List<string>();
            foreach (string piece in Split(batch))
            {
                string statement = piece.Trim();
                if (statement.Length == 0)
                    continue;
                Match top = Regex.Match(statement, @"(?is)^SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+");
                if (top.Success)
                    statement = "SELECT " + statement.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
                if (Regex.IsMatch(statement, @"(?i)^CREATE\s+TABLE\b"))
                {
                    statement = Regex.Replace(statement, @"(?i)\bIDENTITY\s*(\(\s*\d+\s*,\s*\d+\s*\))?", "AUTO_INCREMENT");
                    statement = Regex.Replace(statement, @"(?i)\bbit\b", "TINYINT(1)");
                    statement = Regex.Replace(statement, @"(?i)\bdatetime\b", "DATETIME(3)");
                    statement = Regex.Replace(statement, @"(?i)\bnvarchar\s*\(\s*max\s*\)", "LONGTEXT");
                }
                statements.Add(statement);
            }
            return statements;
        }

        /// <summary>Splits at the semicolons that stand outside quotes and brackets.</summary>
        private static IEnumerable<string> Split(string batch)
        {
            StringBuilder current = new StringBuilder();
            char closing = '\0';
            foreach (char c in batch)
            {
                if (closing != '\0')
                {
                    if (c == closing)
                        closing = '\0';
                }
                else if (c == '\'')
                    closing = '\'';
                else if (c == '[')
                    closing = ']';
                else if (c == ';')
                {
                    yield return current.ToString();
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            yield return current.ToString();
        }
    }
}
