using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataAccess.Tests
{
    /// <summary>
    /// Each test starts on an empty SQL Server stand-in and a logged-in session.
    /// </summary>
    public abstract class StandInTest
    {
        protected const string Catalog = "BackOffice";

        protected StandInTest()
        {
            StandInServer.Clear();
            Settings.locationInfo = new LocationInfo { locationID = "L1", SecID = "S1", yearStartDt = "2026-04-01", yearEndDt = "2027-03-31", isCore = (int)EnumIsCore.Core };
            Settings.companyInfo = new CompanyInfo { ActivePHID = "001", aiscustomerID = "C9", hoLocID = "HO" };
            Settings.userInfo = new UserInfo { userId = "U1", homeLocId = "L1", ruleSetId = "RS1" };
            Settings.softwareInfo = new SoftwareInfo { softwareId = "7", IsPDataInSameDB = 1 };
            Settings.generalSetting = new GeneralSetting { lang = "EN" };
        }

        /// <summary>
        /// Loads a table: its columns as "A,B,C" (a column takes the type of its first value), then the values row by row.
        /// </summary>
        protected static DataTable Load(string tableName, string columns, params object[] values)
        {
            string[] names = columns.Split(',');
            DataTable table = new DataTable(tableName);
            for (int i = 0; i < names.Length; i++)
            {
                object first = values.Length > i ? values[i] : null;
                table.Columns.Add(names[i], first == null || first is DBNull ? typeof(string) : first.GetType());
            }
            for (int i = 0; i + names.Length <= values.Length; i += names.Length)
            {
                table.Rows.Add(values.Skip(i).Take(names.Length).Select(v => v ?? DBNull.Value).ToArray());
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            StandInServer.Load(Catalog, ds);
            return table;
        }

        /// <summary>The new ids that GetNewPrimaryID(Small), GetNewSequenceID and GetTranNo hand out.</summary>
        protected static void LoadIds(string newId)
        {
            Load("GetNewPrimaryID", "returnId", newId);
            Load("GetNewPrimaryIDSmall", "returnId", newId);
            Load("GetNewSequenceID", "returnId", "7");
            Load("GetTranNo", "newnoC", "TN5");
        }

        protected static IList<LoggedCommand> Log
        {
            get { return StandInServer.Log; }
        }

        /// <summary>The commands whose text holds the given words, in order.</summary>
        protected static List<LoggedCommand> Sent(string words)
        {
            return Log.Where(c => c.CommandText.IndexOf(words, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        /// <summary>The text of the one command that holds the words.</summary>
        protected static string Sql(string words)
        {
            return Sent(words).Single().CommandText;
        }

        /// <summary>The one INSERT into the table.</summary>
        protected static LoggedInsert Inserted(string table)
        {
            return new LoggedInsert(Sent("INSERT INTO [" + table + "]").Single());
        }

        /// <summary>The saved record's LogMast row and its DataForHo record.</summary>
        protected static void AssertLoggedAndSentToHo(string table, string id, object logDesc)
        {
            LoggedInsert log = Inserted("LogMast");
            Assert.Equal(new[] { table, id, logDesc }, new[] { log["FactTable"], log["FactTableId"], log["LogDesc"] });
            LoggedCommand ho = Sent("INSERT INTO DataForHo").Single(c => table.Equals(Param(c, "@FactTable")));
            Assert.Equal(id, Param(ho, "@FactTableId"));
        }

        /// <summary>Adds a row to a table from name, value pairs.</summary>
        protected static DataRow Row(DataTable table, params object[] pairs)
        {
            DataRow row = table.NewRow();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                row[(string)pairs[i]] = pairs[i + 1];
            }
            table.Rows.Add(row);
            return row;
        }

        protected static object Param(LoggedCommand command, string name)
        {
            return command.Parameters.First(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }

    /// <summary>
    /// The values of a logged INSERT by column name.
    /// </summary>
    public class LoggedInsert
    {
        private readonly LoggedCommand command;
        private readonly string[] columns;

        public LoggedInsert(LoggedCommand command)
        {
            this.command = command;
            string text = command.CommandText;
            int open = text.IndexOf('(');
            columns = text.Substring(open + 1, text.IndexOf(')') - open - 1).Split(',').Select(c => c.Trim(' ', '[', ']')).ToArray();
        }

        public object this[string column]
        {
            get
            {
                int i = Array.FindIndex(columns, c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
                return command.Parameters[i].Value;
            }
        }
    }
}
