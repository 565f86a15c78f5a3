/*
 * Runs one save-and-read round trip of the data layer against StandInServer. It fills the
 * settings, loads one-row tables into the server, posts a new account through AccountDB, fetches
 * it back by id, reads one configuration value through ConfigMastDB, and prints each command in
 * the server's log. The settings come first because DataBase's row preparation and change log read
 * the location, PHID and user from them.
 */
using System;
using System.Data;
using Common;
using Common.Model;
using DataAccess;
using SqlServerStandIn;

namespace BackOfficeExample
{
    /// <summary>
    /// Saves an account, fetches it back and reads a configuration value, against the SQL Server stand-in.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            // What a login fills.
            Settings.locationInfo.locationID = "L1";
            Settings.locationInfo.isCore = (int)EnumIsCore.Core;
            Settings.companyInfo.ActivePHID = "001";
            Settings.userInfo.userId = "U1";

            // The database's content.
            DataSet content = new DataSet();
            // Each table holds one row. DBNull.Value leaves AcParentId null and, not being a
            // decimal, gives it a string column in table().
            content.Tables.Add(table("Acmast", "AcParentId,AcMastId,Account", DBNull.Value, "A100", "Cash in hand"));
            content.Tables.Add(table("GetNewPrimaryID", "returnId", "AL1"));
            content.Tables.Add(table("GetNewPrimaryIDSmall", "returnId", "N1"));
            content.Tables.Add(table("GetNewSequenceID", "returnId", "1"));
            // 1m is the only decimal value here, so NumValue becomes a decimal column and the
            // other five become string columns.
            content.Tables.Add(table("UserConfig", "ConfigMastID,ValueType,NumValue,CharValue,CharSubValue,DtValue",
                "#CM547", "N", 1m, DBNull.Value, DBNull.Value, DBNull.Value));
            StandInServer.Load("BackOffice", content);

            AccountDS account = new AccountDS();
            DataRow acmast = account.Tables["Acmast"].NewRow();
            acmast["AcMastId"] = "A100";
            acmast["Account"] = "Cash in hand";
            acmast["AcParentId"] = "G1";
            acmast["TNO"] = "T1";
            acmast["EDt"] = DateTime.Now;
            account.Tables["Acmast"].Rows.Add(acmast);
            // Rows.Add fills columns by position, so the first column stays null and A100 goes
            // into the second.
            account.Tables["AcHdExtra"].Rows.Add(null, "A100");
            account.Tables["P20AcHdExtra"].Rows.Add(null, "A100");
            AccountDB accountDB = new AccountDB();
            Console.WriteLine("Saved: " + accountDB.post(account, EntryEnum.Add));

            AccountDS fetched = new AccountDS();
            accountDB.fillByID(fetched, "A100");
            // Rows[0] throws if fillByID put no Acmast row into fetched.
            Console.WriteLine("Fetched: " + fetched.Tables["Acmast"].Rows.Count + " account row(s), first " + fetched.Tables["Acmast"].Rows[0]["Account"]);

            Config config = new ConfigMastDB().getConfigObjectByID("#CM547");
            Console.WriteLine("Config #CM547: type " + config.valueType + ", value " + config.intNumValue);

            Console.WriteLine("Commands the stand-in received:");
            foreach (LoggedCommand command in StandInServer.Log)
            {
                Console.WriteLine("  " + command);
            }
            return 0;
        }

        private static DataTable table(string name, string columns, params object[] values)
        {
            DataTable table = new DataTable(name);
            foreach (string column in columns.Split(','))
            {
                // Each column's type follows the value at its own position: a decimal gives a
                // decimal column and anything else, DBNull included, a string column. For
                // UserConfig, NumValue is the third name and meets 1m, so it is decimal. There
                // must be at least as many values as names, or values[...] throws.
                table.Columns.Add(column, values[table.Columns.Count] is decimal ? typeof(decimal) : typeof(string));
            }
            // The values become the table's single row, in column order.
            table.Rows.Add(values);
            return table;
        }
    }
}
