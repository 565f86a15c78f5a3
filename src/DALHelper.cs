/*
 * Runs SQL Server queries through the DataBase class and returns the results as strings, numbers,
 * booleans or DataSets for database health, backups, scheduling, sync and device authorisation.
 * Most methods create their own DataBase, run one command on a connection from GetConnection
 * inside a using block, and turn a null or DBNull result into a default such as an empty string,
 * 0, "ONLINE" or "None..". Most caller values are placed into SQL text through SqlQuote inside
 * quoted literals or QuoteIdentifier for database names, while getCheckSumOfTable and
 * UnRegisterAuthDevice bind SqlCommand parameters instead. The AuthDevice routines identify the
 * running machine by a customer id taken from the DefaultDB connection string, a system name and a
 * MAC address, which is found by ping, DNS and an ARP call into iphlpapi.dll.
 */
namespace DataAccess
{
    using System;
    using System.Data;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Common;

    public class DALHelper
    {

        /// <summary>
        /// Win32 ARP lookup: DestIP is an IPv4 address in network byte order, pMacAddr receives the
        /// hardware address, and PhyAddrLen passes in the buffer size and comes back as the number
        /// of bytes written; a return of zero means success.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(int DestIP, int SrcIP, byte[] pMacAddr, ref uint PhyAddrLen);

        /// <summary>
        /// escapes a value that is placed inside a quoted sql string literal
        /// </summary>
        internal static string SqlQuote(string value)
        {
            // Doubles each single quote so the value can sit between quotes in SQL text, e.g.
            // O'Brien becomes O''Brien; null stays null, and concatenating null into a C# string
            // adds nothing, so the literal becomes ''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// wraps a name in brackets so that it is used as a single identifier
        /// </summary>
        private static string QuoteIdentifier(string value)
        {
            // A closing bracket inside the name is doubled so it cannot end the identifier early,
            // e.g. my]db becomes [my]]db]; a null value throws before anything is built.
            return "[" + value.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// splits a comma separated id list; items may be given as quoted sql literals
        /// </summary>
        private static List<string> ParseIdList(string ids)
        {
            // Trace for " 'a''b' , c,,d ": the quoted item yields a'b, c is trimmed, the empty
            // slot between the two commas is dropped and d is trimmed, giving [a'b, c, d]. A null
            // list throws on ids.Length.
            List<string> result = new List<string>();
            int i = 0;
            while (i < ids.Length)
            {
                while (i < ids.Length && char.IsWhiteSpace(ids[i])) i++;
                System.Text.StringBuilder item = new System.Text.StringBuilder();
                // A leading quote switches to literal mode, where the text between the quotes is
                // kept exactly, spaces included, and anything after the closing quote up to the
                // next comma is skipped.
                bool quoted = i < ids.Length && ids[i] == '\'';
                if (quoted)
                {
                    i++;
                    while (i < ids.Length)
                    {
                        if (ids[i] == '\'')
                        {
                            // Two quotes in a row stand for one quote character inside the
                            // literal, the same rule that SqlQuote applies when it escapes values.
                            if (i + 1 < ids.Length && ids[i + 1] == '\'')
                            {
                                item.Append('\'');
                                i += 2;
                                continue;
                            }
                            i++;
                            break;
                        }
                        item.Append(ids[i++]);
                    }
                    while (i < ids.Length && ids[i] != ',') i++;
                }
                else
                {
                    while (i < ids.Length && ids[i] != ',') item.Append(ids[i++]);
                }
                // Only unquoted items are trimmed and skipped when empty; a quoted empty item ''
                // is kept as an empty string, so callers can pass an empty id on purpose.
                string value = quoted ? item.ToString() : item.ToString().Trim();
                if (quoted || value.Length > 0)
                {
                    result.Add(value);
                }
                // Steps past the comma that ended the item, so a trailing comma ends the loop
                // without adding an empty entry.
                i++;
            }
            return result;
        }

        #region GenericFunction

        /// <summary>
        /// routine to excute any select sql query
        /// </summary>
        /// <param name="cmdString"></param>
        public DataSet excuteAnySqlCommandString(string cmdString)
        {
            DataSet ds;
            // The caller's text is executed exactly as passed, so it must be a complete SELECT;
            // the DataSet holds one table per result set the batch returns.
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                ds = db.ExecuteDataset(conn, CommandType.Text, cmdString);
            }
            return ds;
        }//end 

        /// <summary>
        /// routine to excute any sql query
        /// </summary>
        /// <param name="cmdNonQueryString"></param>
        public void excuteAnyNonQuerySqlCommandString(string cmdNonQueryString)
        {

            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                // Same pattern as the select routine above, but the row count is discarded and
                // nothing is returned; any failure surfaces as an exception from ExecuteNonQuery.
                db.ExecuteNonQuery(conn, CommandType.Text, cmdNonQueryString);
            }

        }//end 


        #endregion

        #region Database related function

        public string getLastBackUpDate()
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                // The database name is read from the connection DataBase hands out. The overload
                // then opens its own connection, and this outer one is disposed only after that
                // inner query has returned.
                return getLastBackUpDate(conn.Database);
            }
        }

        public string getLastBackUpDate(string dbName)
        {
            DataSet ds;
            // In msdb.dbo.backupset, type 'D' marks full database backups; TOP 1 together with the
            // descending order added below picks the most recent finish date.
            string cmpString = "SELECT top 1 backup_finish_date " +
                                " AS backup_finish_date " +
                                " FROM " +
                                " msdb.dbo.backupset " +
                                "WHERE type = 'D' ";
            object tmpScalar;

            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                // The database name is added as a quoted literal, so a name containing a quote
                // still matches after SqlQuote doubles it.
                cmpString += " AND database_name = '" + SqlQuote(dbName) + "' order by backup_finish_date desc";
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmpString);
            }
            // When no backup row exists, the scalar is null and an empty string is returned;
            // otherwise the date is formatted with the current culture by ToString.
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }// end of getLastBackUpdate()

        public string getLastBackUpLogDate()
        {
            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                return getLastBackUpLogDate(conn.Database);
            }
        }


        public string getLastBackUpLogDate(string dbName)
        {
            DataSet ds;
            // Type 'L' selects transaction log backups; apart from this letter, the query and the
            // empty-string default match getLastBackUpDate(string).
            string cmpString = "SELECT top 1 backup_finish_date " +
                                " AS backup_finish_date " +
                                " FROM " +
                                " msdb.dbo.backupset " +
                                "WHERE type = 'L' ";
            object tmpScalar;

            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                cmpString += " AND database_name = '" + SqlQuote(dbName) + "' order by backup_finish_date desc";
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmpString);
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }// end of getLastBackUpLogDate(string dbName)

        public bool isDbEnable_Broker()
        {
                return true;
        }// end of isDbEnable_Broker()        




        public string getPhotoDataBaseStatus()
        {
            DataBase db = new DataBase();
            string dbName = db.getDataBaseName();
            // The "_P" suffix is appended to the name configured in DataBase, and the status of
            // that second database is looked up through the same overload.
            dbName = dbName + "_P";
            return getDataBaseStatus(dbName);
        }



        public string getDataBaseStatus()
        {
            DataBase db = new DataBase();
            string dbName = db.getDataBaseName();
            return getDataBaseStatus(dbName);
        }

        public string getDataBaseStatus(string dbName)
        {
            DataSet ds;
            object tmpScalar = null;

            try
            {
                DataBase db = new DataBase();
                // DATABASEPROPERTYEX with 'STATUS' returns values such as ONLINE, OFFLINE,
                // RESTORING or SUSPECT as a sql_variant, which ToString turns into plain text.
                string cmpString = "SELECT databasepropertyex('" + SqlQuote(dbName) + "', 'STATUS')";

                using (IDbConnection conn = db.GetConnection())
                {
                    tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmpString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            // A NULL result, which DATABASEPROPERTYEX gives for a name the server does not know,
            // is reported as ONLINE.
            return "ONLINE";
        }// end of getDataBase Status()



        public string getDataBaseLogSize(string dbName)
        {
            DataSet ds;
            object tmpScalar = null;
            try
            {
                DataBase db = new DataBase();
                // sys.master_files.size counts 8 KB pages, so (size*8)/1024 converts each file to
                // whole megabytes before summing: 1280 pages give 10240 KB and then 10 MB, and
                // integer division drops any remainder.
                string cmpString = "SELECT SUM((size*8)/1024) as LogSize FROM sys.master_files WHERE DB_NAME(database_id) = '" + SqlQuote(dbName) + "' AND type_desc = 'log'";

                using (IDbConnection conn = db.GetConnection())
                {
                    tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmpString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            // SUM over no matching log files yields NULL, which is returned as "None.." instead of
            // a number.
            return "None..";
        }// end of getDataBaseLogSize()


        public double getDataBaseSize(string dbName)
        {
            DataSet ds;
            object tmpScalar = "0.00";

            try
            {
                DataBase db = new DataBase();
                // type = 0 restricts the sum to data (ROWS) files, so log files counted by
                // getDataBaseLogSize are excluded.
                string cmpString = "SELECT SUM((size*8)/1024) as DBSize FROM sys.master_files WHERE DB_NAME(database_id) = '" + SqlQuote(dbName) + "' AND type = 0";

                using (IDbConnection conn = db.GetConnection())
                {
                    tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmpString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The integer sum is parsed back from its text form; no matching files give NULL and
            // therefore 0.
            return (tmpScalar == null || tmpScalar == DBNull.Value) ? 0 : double.Parse(tmpScalar.ToString());
        }// end of getDataBaseSize()

        public string getSQLServerVersion()
        {
            DataSet ds;
            object tmpScalar = null;

            try
            {
                DataBase db = new DataBase();
                // Keeps the first five characters of the product version, e.g. 13.0.5026.0 becomes
                // "13.0.", which is enough to tell major releases apart.
                string cmpString = "select left(cast(serverproperty('productversion') as varchar), 5)";

                using (IDbConnection conn = db.GetConnection())
                {
                    tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmpString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }// end of getSQLServerVersion()

        public string getSQLServerEdition()
        {
            DataSet ds;
            object tmpScalar = null;
            try
            {
                DataBase db = new DataBase();
                string cmpString = "select serverproperty('edition')";

                using (IDbConnection conn = db.GetConnection())
                {
                    tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmpString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }//end of getSQLServerEdition()

        public string getDBCC_CheckDB(string dbName)
        {
            // The name goes inside a quoted literal for DBCC CHECKDB, and PHYSICAL_ONLY limits the
            // check to physical page and allocation consistency.
            string cmdString = "DBCC CHECKDB ('" + SqlQuote(dbName) + "') with Physical_only";
            return getDBCCStatus(cmdString);
        }

        public string getDBCC_FREEPROCCACHE(string dbName)
        {
            // USE and DBCC are sent in one batch, so the DBCC command runs after the session has
            // switched to the bracketed database.
            string cmdString = "USE " + QuoteIdentifier(dbName) + " DBCC FREEPROCCACHE";
            return getDBCCStatus(cmdString);
        }

        public string getDBCC_DROPCLEANBUFFERS(string dbName)
        {
            string cmdString = "USE " + QuoteIdentifier(dbName) + " DBCC DROPCLEANBUFFERS";
            return getDBCCStatus(cmdString);
        }

        private string getDBCCStatus(string dbccCmd)
        {
            object tmpScalar = null;
            try
            {
                DataBase db = new DataBase();
                // The cast requires GetConnection to return a SqlConnection; any other type raises
                // InvalidCastException, which the catch below turns into the returned message
                // text.
                using (SqlConnection conn = (SqlConnection)db.GetConnection())
                {
                    SqlCommand cmd = new SqlCommand(dbccCmd, conn);
                    SqlParameter retValue = new SqlParameter();
                    retValue.Direction = ParameterDirection.ReturnValue;
                    cmd.Parameters.Add(retValue);

                    // SqlCommand.ExecuteNonQuery returns -1 for statements that report no
                    // affected-row count, which DBCC commands do, and that value is read as
                    // success; any other count yields the error text.
                    if (cmd.ExecuteNonQuery() == -1)
                    {
                        return "Execution successfully completed";
                    }
                    else
                    {
                        tmpScalar = "Execution error..!";
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are not rethrown; the exception message becomes the return value, so
                // callers get text in every case and must inspect it themselves.
                tmpScalar = ex.Message;
            }

            if (tmpScalar != null)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }//end of getDBCCStatus


        #endregion

        #region Schedule releated function

        public string getScheduleStatus(string strApp)
        {
            object tmpScalar = null;
            try
            {
                DataBase db = new DataBase();
                string cmdString = "SELECT status FROM ScheduleMast WHERE ScheduleMastId='" + SqlQuote(strApp) + "'";
                using (IDbConnection conn = db.GetConnection())
                {
                    tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmdString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // A DBNull status also ends up as an empty string, because DBNull.Value.ToString()
            // returns "".
            return tmpScalar != null ? tmpScalar.ToString() : string.Empty;
        }

        public string getLastScheduleRunDt(string strApp)
        {
            object tmpScalar = null;
            try
            {
                DataBase db = new DataBase();
                // Reads LastExDt from SMSMast keyed by SMSMastId, not from ScheduleMast, with the
                // same empty-string default as getScheduleStatus.
                string cmdString = "SELECT LastExDt FROM SMSMast WHERE SMSMastId='" + SqlQuote(strApp) + "'";
                using (IDbConnection conn = db.GetConnection())
                {
                    tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmdString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            
            return tmpScalar != null ? tmpScalar.ToString() : string.Empty;
        }

        #endregion

        #region Sync releated function
        public decimal getCheckSumOfTable(string tableName)
        {
            // OBJECT_ID resolves the parameter as the server would, and QUOTENAME brackets each
            // part, e.g. dbo.Orders becomes [dbo].[Orders]; an unknown name makes the whole
            // expression NULL.
            string resolveString = "SELECT QUOTENAME(OBJECT_SCHEMA_NAME(OBJECT_ID(@tableName))) + '.' + QUOTENAME(OBJECT_NAME(OBJECT_ID(@tableName)))";
            object tmpScalar;
            DataBase db = new DataBase();
            using (SqlConnection conn = (SqlConnection)db.GetConnection())
            {
                SqlCommand resolveCmd = new SqlCommand(resolveString, conn);
                resolveCmd.Parameters.AddWithValue("@tableName", tableName);
                object resolvedName = resolveCmd.ExecuteScalar();
                // A NULL resolution means no such object exists, so the method throws
                // ArgumentException instead of building a query from the raw name.
                if (resolvedName == null || resolvedName == DBNull.Value)
                {
                    throw new ArgumentException("Invalid table name : " + tableName);
                }
                // BINARY_CHECKSUM(*) hashes every column of each row and CHECKSUM_AGG folds the
                // rows into one int, so two copies of a table can be compared with a single
                // number.
                string cmmString = "SELECT CHECKSUM_AGG(BINARY_CHECKSUM(*)) FROM " + resolvedName.ToString();
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmmString);

            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {

                // An empty table gives NULL and therefore 0; otherwise the int checksum is
                // returned as a decimal, negative values included.
                return decimal.Parse(tmpScalar.ToString());
            }
            return 0;

        }

        public DataSet getDbRestoreStatus(string strDB)
        {
            DataSet ds = new DataSet();
            try
            {
                DataBase db = new DataBase();
                // restore_type 'D' is shown as FULL and every other type as TRAN; rows are ordered
                // newest restore first.
                string cmmString = " select destination_database_name, Restore_date, " +
                                   "case restore_type when 'D' then 'FULL' else 'TRAN' end as RestoreType," +
                                   " recovery from  msdb.dbo.restorehistory " +
                                   " where destination_database_name = '" + SqlQuote(strDB) + "'" +
                                   " order by restore_date desc ";

                using (IDbConnection conn = db.GetConnection())
                {
                    ds = db.ExecuteDataset(conn, CommandType.Text, cmmString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }// end of getDbRestoreStatus()

        public string getLastSyncDate(string filterCondtion)
        {
            object tmpScalar;

            DataBase db = new DataBase();
            // filterCondtion is appended after "and" exactly as given, so it must be a complete
            // SQL boolean expression; an empty string leaves a dangling AND and the query fails.
            string cmmString = "select max(tdt) from syncmast where r=0 " +
                                 " and t=0 " +
                                 " and " + filterCondtion;

            using (IDbConnection conn = db.GetConnection())
            {
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmmString);

            }
            if (tmpScalar != DBNull.Value && tmpScalar != null)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }// end of getLastSyncDate()

        #endregion

        #region Display Id Generation

        /// <summary>
        /// Runs whatever SQL the caller passes and returns the first column of the first row as
        /// text, or an empty string when there is no row or the value is NULL; getPrevDisplayId has
        /// the same body.
        /// </summary>
        public static string getNextDisplayId(string strCmdString)
        {
            object tmpScalar;

            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, strCmdString);

            }
            if (tmpScalar != DBNull.Value && tmpScalar != null)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }// end of getNextDisplayId()

        public static string getPrevDisplayId(string strCmdString)
        {
            object tmpScalar;

            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, strCmdString);
            }
            if (tmpScalar != DBNull.Value && tmpScalar != null)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }// end of getPrevDisplayId()



        #endregion

        /* MAC Address related functions */
        #region MAC Address related functions

        public bool updateMACAddressListToCompany(string strMACAddress)
        {
            try
            {
                // No WHERE clause, so every COMPANY row gets ",<MAC>" appended to AuthorisedPC;
                // any error is swallowed and reported only as false.
                string cmmString = "UPDATE COMPANY SET AuthorisedPC=AuthorisedPC +','+'" + SqlQuote(strMACAddress) + "'";
                DataBase db = new DataBase();
                using (IDbConnection conn = db.GetConnection())
                {
                    db.ExecuteNonQuery(conn, CommandType.Text, cmmString);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool updateDataSendFilePath(string strfilePath)
        {
            try
            {
                // Both charValue and AnyValue of one fixed ConfigMast row are set to the same
                // path; getDataSendFilePath reads back only charValue.
                string cmmString = " UPDATE configmast SET charValue='" + SqlQuote(strfilePath) + "', AnyValue = '" + SqlQuote(strfilePath) + "' where configmastid = '#CM763'";
                DataBase db = new DataBase();
                using (IDbConnection conn = db.GetConnection())
                {
                    db.ExecuteNonQuery(conn, CommandType.Text, cmmString);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string getDataSendFilePath()
        {
            string cmmString = "Select charValue from ConfigMast where configmastid = '#CM763'";
            DataBase db = new DataBase();
            object tmpScalar;

            using (IDbConnection conn = db.GetConnection())
            {
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmmString);
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the MAC Address from the Sql server using host name. 
        /// </summary>
        /// <param name="strHostName"></param>
        public static string GetMAC_AddressByHostName(string strHostName)
        {
            string serverMACID = string.Empty;
            // A null host name skips every lookup and returns an empty string.
            if (strHostName != null)
            {
                // An unreachable host also returns an empty string, while a ping that throws
                // surfaces as the exception raised in IsHostAccessible.
                if (!IsHostAccessible(strHostName))
                {
                    return serverMACID;
                }
                System.Net.IPHostEntry host;
                host = System.Net.Dns.GetHostEntry(strHostName);

                if (host.AddressList.Length == 0)
                {
                    throw new Exception("Host Entry null [MAC Addess]");
                }
                byte[] macByte = new byte[6];
                uint macAddrLen = (uint)macByte.Length;

                for (int i = 0; i < host.AddressList.Length; i++)
                {
                    if (host.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        // The four address bytes are read as an int without reordering, so in
                        // memory they stay in network byte order as SendARP expects; a nonzero
                        // result throws.
                        if (SendARP(BitConverter.ToInt32(host.AddressList[i].GetAddressBytes(), 0), 0, macByte, ref macAddrLen) != 0)
                        {
                            throw new Exception("MAC Address Error - null");
                        }
                        System.Text.StringBuilder tmpBldr = new System.Text.StringBuilder();
                        for (int j = 0; j < macByte.Length; j++)
                        {
                            // Each of the six bytes becomes two hex digits with no separator, e.g.
                            // 00 1a 2b 3c 4d 5e gives 001A2B3C4D5E after the upper-casing below.
                            tmpBldr.AppendFormat("{0:x2}", macByte[j]);
                        }
                        // Each IPv4 address overwrites the previous result, so with several
                        // addresses the MAC of the last one is returned; with none, the result
                        // stays empty.
                        serverMACID = (tmpBldr.ToString()).ToUpper();
                    }
                }
            }
            return serverMACID;
        }// end of GetMAC_Address()

        public static string GetMAC_AddressListByHostName(string strHostName)
        {
            string serverMACID = string.Empty;
            if (strHostName != null)
            {
                if (!IsHostAccessible(strHostName))
                {
                    return serverMACID;
                }
                System.Net.IPHostEntry host;
                host = System.Net.Dns.GetHostEntry(strHostName);

                if (host.AddressList.Length == 0)
                {
                    // Shows a message box instead of throwing; the loop below then does nothing
                    // and the method returns an empty string.
                    System.Windows.Forms.MessageBox.Show("Host Entry null [MAC Addess]", "SmartBank");
                }
                byte[] macByte = new byte[6];
                uint macAddrLen = (uint)macByte.Length;

                for (int i = 0; i < host.AddressList.Length; i++)
                {
                    if (host.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        SendARP((int)host.AddressList[i].Address, 0, macByte, ref macAddrLen);
                        System.Text.StringBuilder tmpBldr = new System.Text.StringBuilder();
                        for (int j = 0; j < macByte.Length; j++)
                        {
                            tmpBldr.AppendFormat("{0:x2}", macByte[j]);
                        }
                        // Each IPv4 address adds a comma and its MAC, so the string always starts
                        // with a comma while it is not empty.
                        serverMACID = serverMACID + "," + (tmpBldr.ToString()).ToUpper();
                    }
                }
            }
            if (serverMACID.Length > 0)
            {
                // Drops that leading comma, e.g. ",AAA,BBB" becomes "AAA,BBB".
                serverMACID = serverMACID.Substring(1);
            }
            return serverMACID;
        }// end of GetMAC_AddressByHostName()

        static bool IsHostAccessible(string hostNameOrAddress)
        {
            try
            {
                System.Net.NetworkInformation.Ping sender = new System.Net.NetworkInformation.Ping();
                // Sends one ping with a 1000 ms timeout; only IPStatus.Success counts as
                // reachable, and any other status returns false.
                System.Net.NetworkInformation.PingReply reply = sender.Send(hostNameOrAddress, 1000);
                return reply.Status == System.Net.NetworkInformation.IPStatus.Success;
            }
            catch (Exception)
            {
                // Any ping exception, such as an unresolvable name, is replaced by a message
                // naming the host and the ServerAppPath config key, and the original exception is
                // not kept.
                throw new Exception("Server Name : " + hostNameOrAddress + "\r\n"
                                    + "Ping request failed for getting MAC Address \r\n"
                                    + "Please check the ServerAppPath key value in config file");
            }
        }

        #endregion // end of MAC Address related functions

        #region "AuthDevice table routines"

        /// <summary>
        /// Get Authorised device settings fromAuthDevice table
        /// </summary>
        /// <param name="sysName"></param>
        /// <param name="serverMACID"></param>
        /// <returns></returns>
        public static DataSet GetAuthorisedSettings(string sysName, string serverMACID)
        {
            DataSet ds = new DataSet();
            try
            {
                DataBase db = new DataBase();
                // LIKE '%value%' matches when MacId contains the given MAC anywhere, so a stored
                // comma-separated MAC list matches any one of its entries; an empty MAC turns the
                // pattern into '%%'.
                string cmmString = " select SysName, AppPath, IsAuthDevice from AuthDevice " +
                                   " where SysName = '" + SqlQuote(sysName) + "'" +
                                   " and MacId " + " like '%" + SqlQuote(serverMACID) + "%'";

                using (IDbConnection conn = db.GetConnection())
                {
                    ds = db.ExecuteDataset(conn, CommandType.Text, cmmString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;

        }// end of GetAuthorisedSettings

        public static DataSet GetAuthDeviceById(string authDeviceID)
        {
            DataSet ds = new DataSet();
            try
            {
                DataBase db = new DataBase();
                // Returns all columns of the row or rows with this AuthDeviceId.
                string cmmString = " select * from AuthDevice" +
                                   " where AuthDeviceId = '" + SqlQuote(authDeviceID) + "'";

                using (IDbConnection conn = db.GetConnection())
                {
                    ds = db.ExecuteDataset(conn, CommandType.Text, cmmString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }// end of GetAuthDeviceById()

        public static DataSet GeAuthDeviceList(string branchId)
        {
            DataSet ds = new DataSet();
            try
            {
                DataBase db = new DataBase();
                // Lists devices of one branch, restricted to rows where both R and T are 0.
                string cmmString = " select * from AuthDevice " +
                                   " where R=0 and T=0 " +
                                   "and BranchId='" + SqlQuote(branchId) + "'";

                using (IDbConnection conn = db.GetConnection())
                {
                    ds = db.ExecuteDataset(conn, CommandType.Text, cmmString);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }// end of GeAuthDeviceList()

        public static bool UnRegisterAuthDevice(string AuthDeviceIds)
        {
            try
            {
                // Parsing first lets one string carry several ids; an empty list returns false
                // without touching the database.
                List<string> ids = ParseIdList(AuthDeviceIds);
                if (ids.Count == 0)
                {
                    return false;
                }
                DataBase db = new DataBase();
                using (SqlConnection conn = (SqlConnection)db.GetConnection())
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = conn;
                    string[] paramNames = new string[ids.Count];
                    for (int i = 0; i < ids.Count; i++)
                    {
                        // Each id gets its own parameter @id0, @id1 and so on, e.g. 'A1','B''2'
                        // becomes IN (@id0,@id1) bound to A1 and B'2.
                        paramNames[i] = "@id" + i;
                        cmd.Parameters.AddWithValue(paramNames[i], ids[i]);
                    }
                    // Clears IsAuthDevice and sets R to 2 for every listed device; the row count
                    // is not checked, so ids matching no row still return true.
                    cmd.CommandText = "UPDATE AuthDevice SET IsAuthDevice=0, R=2 " +
                                      " where AuthDeviceId in (" + string.Join(",", paramNames) + ")";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                // Any failure, from a null id string to a database error, is reported only as
                // false.
                return false;
            }
            return true;
        }



        #region Major version sync dt

        public static string getMajorVerSyncDt(string AuthDeviceId)
        {
            // Looks the device up directly by its key, without the machine identification that the
            // parameterless overload performs.
            string cmmString = "Select MajorVerSyncDt from AuthDevice where AuthDeviceId = '" + SqlQuote(AuthDeviceId) + "'";
            DataBase db = new DataBase();
            object tmpScalar;

            using (IDbConnection conn = db.GetConnection())
            {
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmmString);
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }

        public static string getMajorVerSyncDt()
        {
            string aisCustId = string.Empty;
            string branchId = string.Empty;
            string sysName = System.Environment.MachineName;
            string exePath = System.Windows.Forms.Application.ExecutablePath;
            // This connection is used only to parse DataSource from the DefaultDB connection
            // string and is never opened; a missing DefaultDB entry throws here.
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;

            // For a data source beginning with "cloud" (any case), the third segment after
            // splitting on \ or / is the customer id, e.g. cloud/srv/C01 gives C01; fewer segments
            // leave it empty.
            if (conn.DataSource.ToLower().StartsWith("cloud"))
            {
                string[] dataSource = conn.DataSource.Split('\\', '/');
                if (dataSource.Length >= 3)
                {
                    aisCustId = dataSource[2];
                }
            }
            else if (conn.DataSource.ToLower().Contains("database.windows"))
            {
                // For data sources containing "database.windows", the customer id comes from
                // CompanyDB.setAppCustID; the branch id it also returns is not used.
                CompanyDB cls = new CompanyDB();
                cls.setAppCustID(out branchId, out aisCustId);
            }

            // When the executable runs from a UNC path, the server in that path replaces the
            // machine name, e.g. \\srv\share\app.exe splits into "", "", "srv", so element 2 is
            // srv.
            if (exePath.StartsWith(@"\"))
            {
                sysName = exePath.Split('\\')[2].ToString();
            }
            string macID = "NIL";
            try
            {
                // Any failure in the ping, DNS or ARP lookup leaves the MAC as "NIL", so the query
                // still runs and matches only rows stored with that value.
                macID = DALHelper.GetMAC_AddressByHostName(sysName);
            }
            catch { /*ignore*/}
            // The row must match customer id, system name and MAC together; the first
            // MajorVerSyncDt found is returned, or an empty string.
            string cmmString = "Select MajorVerSyncDt from AuthDevice where AisCustId = '" + SqlQuote(aisCustId) + 
                                "' and SysName='" + SqlQuote(sysName) + "' and MacId='" + SqlQuote(macID) + "'";
            DataBase db = new DataBase();
            object tmpScalar;

            using (IDbConnection conn1 = db.GetConnection())
            {
                tmpScalar = db.ExecuteScalar(conn1, CommandType.Text, cmmString);
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }

        public static bool updateMajorVerSyncDt(string AuthDeviceId, string majorVerDt)
        {
            try
            {
                // Writes the date text as given; the return value is false only on an exception,
                // and true even when no row matched.
                string cmmString = "Update AuthDevice set MajorVerSyncDt='" + SqlQuote(majorVerDt) + "' where AuthDeviceId = '" + SqlQuote(AuthDeviceId) + "'";
                DataBase db = new DataBase();
                using (IDbConnection conn = db.GetConnection())
                {
                    db.ExecuteNonQuery(conn, CommandType.Text, cmmString);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static bool updateMajorVerSyncDt(string majorVerDt)
        {
            string aisCustId = string.Empty;
            string branchId = string.Empty;
            string sysName = System.Environment.MachineName;
            string exePath = System.Windows.Forms.Application.ExecutablePath;
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;

            // Machine identification repeats getMajorVerSyncDt() step by step, so these three
            // values must match the ones used when reading, or the update finds no row.
            if (conn.DataSource.ToLower().StartsWith("cloud"))
            {
                string[] dataSource = conn.DataSource.Split('\\', '/');
                if (dataSource.Length >= 3)
                {
                    aisCustId = dataSource[2];
                }
            }
            else if (conn.DataSource.ToLower().EndsWith("database.windows"))
            {
                CompanyDB cls = new CompanyDB();
                cls.setAppCustID(out branchId, out aisCustId);
            }

            if (exePath.StartsWith(@"\"))
            {
                sysName = exePath.Split('\\')[2].ToString();
            }
            string macID = "NIL";
            try
            {
                macID = DALHelper.GetMAC_AddressByHostName(sysName);
            }
            catch { /*ignore*/}
            try
            {
                // Updates every AuthDevice row that matches the customer id, system name and MAC
                // together; failures return false and a zero-row update returns true.
                string cmmString = "Update AuthDevice set MajorVerSyncDt='" + SqlQuote(majorVerDt) + "' where AisCustId = '" + SqlQuote(aisCustId) +
                                    "' and SysName='" + SqlQuote(sysName) + "' and MacId='" + SqlQuote(macID) + "'";
                DataBase db = new DataBase();
                using (IDbConnection conn1 = db.GetConnection())
                {
                    db.ExecuteNonQuery(conn1, CommandType.Text, cmmString);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion // end of major version sync

        #region Minor version sync

        public static string getMinorVerSyncDt(string AuthDeviceId)
        {
            // Same key lookup as getMajorVerSyncDt(string), reading the MinorVerSyncDt column
            // instead.
            string cmmString = "Select MinorVerSyncDt from AuthDevice where AuthDeviceId = '" + SqlQuote(AuthDeviceId) + "'";
            DataBase db = new DataBase();
            object tmpScalar;

            using (IDbConnection conn = db.GetConnection())
            {
                tmpScalar = db.ExecuteScalar(conn, CommandType.Text, cmmString);
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }

        public static string getMinorVerSyncDt()
        {
            string aisCustId = string.Empty;
            string branchId = string.Empty;
            string sysName = System.Environment.MachineName;
            string exePath = System.Windows.Forms.Application.ExecutablePath;
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;

            // Identification follows the same steps as updateMajorVerSyncDt(string), including the
            // EndsWith test for "database.windows".
            if (conn.DataSource.ToLower().StartsWith("cloud"))
            {
                string[] dataSource = conn.DataSource.Split('\\', '/');
                if (dataSource.Length >= 3)
                {
                    aisCustId = dataSource[2];
                }
            }
            else if (conn.DataSource.ToLower().EndsWith("database.windows"))
            {
                CompanyDB cls = new CompanyDB();
                cls.setAppCustID(out branchId, out aisCustId);
            }

            if (exePath.StartsWith(@"\"))
            {
                sysName = exePath.Split('\\')[2].ToString();
            }
            string macID = "NIL";
            try
            {
                macID = DALHelper.GetMAC_AddressByHostName(sysName);
            }
            catch { /*ignore*/}
            // Returns MinorVerSyncDt for the row matching all three identifying values, or an
            // empty string when none matches or the value is NULL.
            string cmmString = "Select MinorVerSyncDt from AuthDevice where AisCustId = '" + SqlQuote(aisCustId) +
                                "' and SysName='" + SqlQuote(sysName) + "' and MacId='" + SqlQuote(macID) + "'";
            DataBase db = new DataBase();
            object tmpScalar;

            using (IDbConnection conn1 = db.GetConnection())
            {
                tmpScalar = db.ExecuteScalar(conn1, CommandType.Text, cmmString);
            }
            if (tmpScalar != null && tmpScalar != DBNull.Value)
            {
                return tmpScalar.ToString();
            }
            return string.Empty;
        }

        public static bool updateMinorVerSyncDt(string AuthDeviceId, string minorVerDt)
        {
            try
            {
                // Writes MinorVerSyncDt for one AuthDeviceId; as with the major-version update,
                // only an exception produces false.
                string cmmString = "Update AuthDevice set MinorVerSyncDt='" + SqlQuote(minorVerDt) + "' where AuthDeviceId = '" + SqlQuote(AuthDeviceId) + "'";
                DataBase db = new DataBase();
                using (IDbConnection conn = db.GetConnection())
                {
                    db.ExecuteNonQuery(conn, CommandType.Text, cmmString);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static bool updateMinorVerSyncDt(string minorVerDt)
        {
            string aisCustId = string.Empty;
            string branchId = string.Empty;
            string sysName = System.Environment.MachineName;
            string exePath = System.Windows.Forms.Application.ExecutablePath;
            SqlConnection conn = new SqlConnection();
            conn.ConnectionString = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;

            // Repeats the customer id, system name and MAC steps used by getMinorVerSyncDt() so
            // that the update targets the same row the read would find.
            if (conn.DataSource.ToLower().StartsWith("cloud"))
            {
                string[] dataSource = conn.DataSource.Split('\\', '/');
                if (dataSource.Length >= 3)
                {
                    aisCustId = dataSource[2];
                }
            }
            else if (conn.DataSource.ToLower().EndsWith("database.windows"))
            {
                CompanyDB cls = new CompanyDB();
                cls.setAppCustID(out branchId, out aisCustId);
            }

            if (exePath.StartsWith(@"\"))
            {
                sysName = exePath.Split('\\')[2].ToString();
            }
            string macID = "NIL";
            try
            {
                macID = DALHelper.GetMAC_AddressByHostName(sysName);
            }
            catch { /*ignore*/}
            try
            {
                // Sets MinorVerSyncDt on every row matching customer id, system name and MAC;
                // errors are swallowed and reported as false.
                string cmmString = "Update AuthDevice set MinorVerSyncDt='" + SqlQuote(minorVerDt) + "' where AisCustId = '" + SqlQuote(aisCustId) +
                                    "' and SysName='" + SqlQuote(sysName) + "' and MacId='" + SqlQuote(macID) + "'";
                DataBase db = new DataBase();
                using (IDbConnection conn1 = db.GetConnection())
                {
                    db.ExecuteNonQuery(conn1, CommandType.Text, cmmString);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion



        #endregion //  end of AuthDevice table routines
    }
}
