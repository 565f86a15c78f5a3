// Part of a plain stand-in for Microsoft SQL Server used by tests and the example, not an engine.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// The stand-in's "server": the tables loaded into each database (Initial Catalog) and the log of every
    /// command executed. It does not parse or evaluate SQL: a read answers with the loaded table named first
    /// after FROM (all its rows), a stored procedure with the table loaded under its name.
    /// </summary>
    public static class StandInServer
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, Dictionary<string, DataTable>> Databases =
            new Dictionary<string, Dictionary<string, DataTable>>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<LoggedCommand> Entries = new List<LoggedCommand>();

        private const string NamePart = @"(?:\[[^\]]+\]|""[^""]+""|[A-Za-z_#@][\w#@$]*)";
        private static readonly Regex NamePartRx = new Regex(NamePart, RegexOptions.CultureInvariant);
        private static readonly Regex FromRx = new Regex(
            @"\bFROM\s+(" + NamePart + @"(?:\s*\.+\s*" + NamePart + @")*)",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex CommentRx = new Regex(@"--[^\r\n]*|/\*.*?\*/", RegexOptions.Singleline);
        private static readonly Regex FirstWordRx = new Regex(@"^[\s;]*([A-Za-z]+)", RegexOptions.CultureInvariant);
        private static readonly HashSet<string> WriteWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "INSERT", "UPDATE", "DELETE", "MERGE", "TRUNCATE", "CREATE", "ALTER", "DROP", "EXEC", "EXECUTE",
            "DBCC", "BACKUP", "RESTORE", "DECLARE", "SET", "IF"
        };

        /// <summary>
        /// Loads copies of the tables of <paramref name="tables"/> into <paramref name="database"/>, adding to
        /// or replacing (by name, case-insensitively) the tables it already has.
        /// </summary>
        public static void Load(string database, DataSet tables)
        {
            if (tables == null) throw new ArgumentNullException("tables");
            lock (Sync)
            {
                Dictionary<string, DataTable> db;
                if (!Databases.TryGetValue(database ?? "", out db))
                {
                    db = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
                    Databases[database ?? ""] = db;
                }
                foreach (DataTable table in tables.Tables)
                {
                    db[table.TableName] = table.Copy();
                }
            }
        }

        /// <summary>Forgets all loaded tables and the log.</summary>
        public static void Clear()
        {
            lock (Sync)
            {
                Databases.Clear();
                Entries.Clear();
            }
        }

        /// <summary>Every command executed, in order (a snapshot taken when read).</summary>
        public static IList<LoggedCommand> Log
        {
            get
            {
                lock (Sync)
                {
                    return new List<LoggedCommand>(Entries).AsReadOnly();
                }
            }
        }

        internal static void Record(LoggedCommand command)
        {
            lock (Sync)
            {
                Entries.Add(command);
            }
        }

        /// <summary>A copy of the answer table, or an empty one-column table when nothing is loaded for it.</summary>
        internal static DataTable Answer(string database, string commandText, CommandType commandType)
        {
            string name = commandType == CommandType.Text ? TableAfterFrom(commandText) : LastNamePart(commandText);
            lock (Sync)
            {
                Dictionary<string, DataTable> db;
                DataTable table;
                if (name != null && Databases.TryGetValue(database ?? "", out db) && db.TryGetValue(name, out table))
                {
                    return table.Copy();
                }
            }
            var empty = new DataTable(name ?? "Table");
            empty.Columns.Add("Column1", typeof(string));
            return empty;
        }

        /// <summary>Whether a Text command is a write: its first word (after comments) is a write keyword.</summary>
        internal static bool IsWrite(string commandText)
        {
            Match m = FirstWordRx.Match(CommentRx.Replace(commandText ?? "", " "));
            return m.Success && WriteWords.Contains(m.Groups[1].Value);
        }

        internal static string TableAfterFrom(string commandText)
        {
            Match m = FromRx.Match(CommentRx.Replace(commandText ?? "", " "));
            return m.Success ? LastNamePart(m.Groups[1].Value) : null;
        }

        /// <summary>The last part of a dotted name, without brackets or quotes: "[dbo].[T]" gives "T".</summary>
        internal static string LastNamePart(string name)
        {
            string last = null;
            foreach (Match m in NamePartRx.Matches(name ?? ""))
            {
                last = m.Value;
            }
            return last == null ? null : last.Trim('[', ']', '"');
        }
    }

    /// <summary>One command as it was executed.</summary>
    public class LoggedCommand
    {
        public LoggedCommand(string database, string commandText, CommandType commandType, string method,
            IList<KeyValuePair<string, object>> parameters)
        {
            Database = database;
            CommandText = commandText;
            CommandType = commandType;
            Method = method;
            Parameters = parameters ?? new List<KeyValuePair<string, object>>();
        }

        /// <summary>The connection's current database when the command ran.</summary>
        public string Database { get; private set; }
        public string CommandText { get; private set; }
        public CommandType CommandType { get; private set; }
        /// <summary>"Reader", "Scalar" or "NonQuery".</summary>
        public string Method { get; private set; }
        /// <summary>Each parameter's name and value at the time of execution.</summary>
        public IList<KeyValuePair<string, object>> Parameters { get; private set; }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append('[').Append(Database).Append("] ").Append(Method).Append(' ').Append(CommandType).Append(": ");
            sb.Append(Regex.Replace(CommandText ?? "", @"\s+", " ").Trim());
            for (int i = 0; i < Parameters.Count; i++)
            {
                object v = Parameters[i].Value;
                sb.Append(i == 0 ? " | " : ", ").Append(Parameters[i].Key).Append('=');
                sb.Append(v == null ? "null" : v == DBNull.Value ? "NULL" : v is string ? "'" + v + "'" : v.ToString());
            }
            return sb.ToString();
        }
    }
}
