/*
 * Provides transaction numbers and row locking for posting code. The static lock methods run
 * SELECT or UPDATE statements with UPDLOCK ROWLOCK hints inside the caller's transaction, so the
 * named rows stay locked until that transaction ends. The instance get…List methods turn a
 * DataTable's id column into the list those lock methods expect, written as quoted and
 * comma-separated values. For EntryEnum.Edit, these lists also include the ids of rows marked
 * deleted. Each getTranNo overload calls the GetTranNo procedure and reads its @newnoC output, but
 * they differ in which DataBase and connection or transaction they use.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    public class TranDB
    {
        public TranDB()
        {
        }
        /// <summary>
        /// Runs the LockTran procedure in the caller's transaction and returns ExecuteNonQuery's
        /// count. CommandTimeout is in seconds, so the call may wait up to 100 seconds.
        /// </summary>
        public static int LockTran(DataBase dataBase, IDbTransaction tran)
        {
            DbCommand cmd;
            cmd = dataBase.getStoredProcCommand("LockTran");
            cmd.CommandTimeout = 100;
            cmd.CommandType = CommandType.StoredProcedure;
            return dataBase.ExecuteNonQuery(tran, cmd);                      
        }
        /// <summary>
        /// Gets a new number from GetTranNo on its own connection, outside any transaction. The
        /// output parameter is sized for 100 characters, and a null or DBNull result becomes an
        /// empty string.
        /// </summary>
        public static String getTranNo()
        {
            DataBase dataBase = new DataBase();
            String tranNo;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetTranNo");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addOutParameter(cmd, "@newnoC", DbType.String, 100);
                dataBase.ExecuteNonQuery(cnn, cmd);
                object obj;
                obj = dataBase.getParameterValue(cmd, "@newnoC");
                tranNo = (obj == null || obj == DBNull.Value) ? string.Empty : obj.ToString();
            }
            return tranNo;
        }

        /// <summary>
        /// Same call as above, but run inside the caller's transaction and DataBase, so the number
        /// is drawn within that unit of work.
        /// </summary>
        public static String getTranNo(DataBase dataBase, IDbTransaction tran)
        {
            DbCommand cmd = dataBase.getStoredProcCommand("GetTranNo");
            cmd.CommandType = CommandType.StoredProcedure;
            dataBase.addOutParameter(cmd, "@newnoC", DbType.String, 100);
            dataBase.ExecuteNonQuery(tran, cmd);
            object obj;
            obj = dataBase.getParameterValue(cmd, "@newnoC");
            if (obj != null && obj != DBNull.Value)
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same as the default overload, but on a DataBase built from an explicit provider and
        /// connection string.
        /// </summary>
        public static String getTranNo(string provider, string strConn)
        {
            DataBase dataBase = new DataBase(provider, strConn);
            String tranNo;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetTranNo");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addOutParameter(cmd, "@newnoC", DbType.String, 100);
                dataBase.ExecuteNonQuery(cnn, cmd);
                object obj;
                obj = dataBase.getParameterValue(cmd, "@newnoC");
                tranNo = (obj == null || obj == DBNull.Value) ? string.Empty : obj.ToString();
            }
            return tranNo;
        }
        /// <summary>
        /// Same again, on a DataBase built from keyVal.
        /// </summary>
        public static String getTranNo(string keyVal)
        {
            DataBase dataBase = new DataBase(keyVal);
            String tranNo;
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetTranNo");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addOutParameter(cmd, "@newnoC", DbType.String, 100);
                dataBase.ExecuteNonQuery(cnn, cmd);
                object obj;
                obj = dataBase.getParameterValue(cmd, "@newnoC");
                tranNo = (obj == null || obj == DBNull.Value) ? string.Empty : obj.ToString();
            }
            return tranNo;
        }
        /// <summary>
        /// acmastIdINList is inserted unchanged between the IN parentheses, so it must already be
        /// quoted, for example "'A1','A2'". Selecting the rows with UPDLOCK inside tran holds them
        /// until commit or rollback. An empty or null list runs nothing.
        /// </summary>
        public static void lockAcmast(DataBase dataBase, IDbTransaction tran, String acmastIdINList)
        {
            if (!String.IsNullOrEmpty(acmastIdINList))
            {
                string cmdStr = "SELECT AcmastId FROM Acmast WITH (UPDLOCK ROWLOCK) WHERE AcmastId IN(" + acmastIdINList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdStr);
            }
        }
        /// <summary>
        /// This overload writes strUID into AcLockUId for the listed AcLock rows within tran.
        /// Quotes in strUID are doubled, and a null strUID is written as an empty string.
        /// </summary>
        public static void lockAcmast(DataBase dataBase, IDbTransaction tran, String acmastIdINList,string strUID)
        {
            if (!String.IsNullOrEmpty(acmastIdINList))
            {
                string cmdStr = "update AcLock WITH (UPDLOCK ROWLOCK) set AcLockUId='" + (strUID ?? string.Empty).Replace("'", "''") + "' WHERE AcLockId IN(" + acmastIdINList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdStr);

            }
        }

        /// <summary>
        /// Returns the AcSubId values of the current rows as a quoted, comma-separated list. For
        /// Edit entries it also appends the ids of deleted rows, so that rows being removed are
        /// locked too. Example: current rows A and B plus deleted row C give "'A','B','C'".
        /// Duplicate ids are kept as they are.
        /// </summary>
        public String getSubAcLockIdList(DataTable acmastIdTable, EntryEnum entry)
        {
            string strAcmastIdINList = string.Empty;
            // Rows.Count includes deleted rows, so a table whose rows are all deleted still
            // reaches the Edit branch.
            if (acmastIdTable.Rows.Count != 0)
            {
                strAcmastIdINList = getSubAcIdINString(acmastIdTable);
                if (entry == EntryEnum.Edit)
                {
                    //sometimes deleted ids must be lock
                    DataTable deletedMyIdTable;
                    string strDeletedMyIDINList = string.Empty;
                    // GetChanges returns a copy that holds only the deleted rows, or null if there
                    // are none. RejectChanges on that copy restores the rows to Unchanged, so
                    // their values can be read and they pass the RowState filter in
                    // getSubAcIdINString.
                    deletedMyIdTable = acmastIdTable.GetChanges(DataRowState.Deleted);
                    if (deletedMyIdTable != null)
                    {
                        deletedMyIdTable.RejectChanges();
                        strDeletedMyIDINList = getSubAcIdINString(deletedMyIdTable);
                    }
                    if (!String.IsNullOrEmpty(strDeletedMyIDINList))
                    {
                        if (string.IsNullOrEmpty(strAcmastIdINList))
                        {
                            strAcmastIdINList = strDeletedMyIDINList;
                        }
                        else
                        {
                            strAcmastIdINList = strAcmastIdINList + "," + strDeletedMyIDINList;
                        }
                    }
                }
            }
            return strAcmastIdINList;
        }
        /// <summary>
        /// Skips deleted rows, and rows whose AcSubId is null, DBNull or empty. Each value is
        /// wrapped in single quotes, with inner quotes doubled, so O'Neil becomes 'O''Neil'. An
        /// empty string is returned when no value qualifies.
        /// </summary>
        String getSubAcIdINString(DataTable myIdTable)
        {
            String strIdIN = string.Empty;
            foreach (DataRow dr in myIdTable.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    if (dr["AcSubId"] != null && dr["AcSubId"] != DBNull.Value
                                          && dr["AcSubId"].ToString() != String.Empty && dr["AcSubId"].ToString() != "")
                    {
                        if (String.IsNullOrEmpty(strIdIN))
                        {
                            strIdIN = "'" + dr["AcSubId"].ToString().Replace("'", "''") + "'";
                        }
                        else
                        {
                            strIdIN = strIdIN + ",'" + dr["AcSubId"].ToString().Replace("'", "''") + "'";
                        }
                    }
                }
            }
            return strIdIN;
        }
        /// <summary>
        /// Locks the listed Itmast rows in tran, in the same way as lockAcmast. The list must
        /// already be quoted.
        /// </summary>
        public static void lockItMast(DataBase dataBase, IDbTransaction tran, String itmastIdList)
        {
            if (!String.IsNullOrEmpty(itmastIdList))
            {
                string cmdStr = "SELECT ItmastId FROM Itmast WITH (UPDLOCK ROWLOCK) WHERE ItmastId IN (" + itmastIdList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdStr);
            }
        }
        /// <summary>
        /// Locks locsec rows whose locsecid is in PHIDlist, in the same way as the other lock
        /// methods.
        /// </summary>
        public static void lockLocSecByPHID(DataBase dataBase, IDbTransaction tran, String PHIDlist)
        {
            if (!String.IsNullOrEmpty(PHIDlist))
            {
                string cmdStr = "SELECT locsecid FROM locsec WITH (UPDLOCK ROWLOCK) WHERE locsecid IN (" + PHIDlist + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdStr);
            }
        }
        /// <summary>
        /// Works like getSubAcLockIdList, but reads the ItMastId column through
        /// getItmastIDINString.
        /// </summary>
        public String getLockItmastIDList(DataTable itmastIdTable, EntryEnum entry)
        {
            string strItmastIdINList = string.Empty;
            if (itmastIdTable.Rows.Count != 0)
            {
                strItmastIdINList = getItmastIDINString(itmastIdTable);
                if (entry == EntryEnum.Edit)
                {
                    //sometimes deleted ids must be lock
                    DataTable deletedMyIdTable;
                    string strDeletedMyIDINList = string.Empty;
                    deletedMyIdTable = itmastIdTable.GetChanges(DataRowState.Deleted);
                    if (deletedMyIdTable != null)
                    {
                        deletedMyIdTable.RejectChanges();
                        strDeletedMyIDINList = getItmastIDINString(deletedMyIdTable);
                    }
                    if (!String.IsNullOrEmpty(strDeletedMyIDINList))
                    {
                        if (string.IsNullOrEmpty(strItmastIdINList))
                        {
                            strItmastIdINList = strDeletedMyIDINList;
                        }
                        else
                        {
                            strItmastIdINList = strItmastIdINList + "," + strDeletedMyIDINList;
                        }
                    }
                }
            }
            return strItmastIdINList;
        }
        String getItmastIDINString(DataTable myIdTable)
        {
            String strIdIN = string.Empty;
            foreach (DataRow dr in myIdTable.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    if (dr["ItMastId"] != null && dr["ItMastId"] != DBNull.Value
                                          && dr["ItMastId"].ToString() != String.Empty && dr["ItMastId"].ToString() != "")
                    {
                        if (String.IsNullOrEmpty(strIdIN))
                        {
                            strIdIN = "'" + dr["ItMastId"].ToString().Replace("'", "''") + "'";
                        }
                        else
                        {
                            strIdIN = strIdIN + ",'" + dr["ItmastId"].ToString().Replace("'", "''") + "'";
                        }
                    }
                }
            }
            return strIdIN;
        }
        /// <summary>
        /// A generic form of the list builders above: it uses the column named by myIDColumn. With
        /// lockAnyMast this covers any table whose key column is the table name followed by "Id".
        /// </summary>
        public String getLockIDList(DataTable myIdTable, String myIDColumn, EntryEnum entry)
        {
            string strMyIDINList = string.Empty;
            if (myIdTable.Rows.Count != 0)
            {
                strMyIDINList = getIDINString(myIdTable, myIDColumn);
                if (entry == EntryEnum.Edit)
                {

                    //sometimes deleted ids must be lock
                    DataTable deletedMyIdTable;
                    string strDeletedMyIDINList = string.Empty;                    
                    deletedMyIdTable = myIdTable.GetChanges(DataRowState.Deleted);
                    if (deletedMyIdTable != null)
                    {
                        deletedMyIdTable.RejectChanges();
                        strDeletedMyIDINList = getIDINString(deletedMyIdTable, myIDColumn);
                    }
                    if (!String.IsNullOrEmpty(strDeletedMyIDINList))
                    {
                        if (string.IsNullOrEmpty(strMyIDINList))
                        {
                            strMyIDINList = strDeletedMyIDINList;
                        }
                        else
                        {
                            strMyIDINList = strMyIDINList + "," + strDeletedMyIDINList;
                        }
                    }
                }
            }
            return strMyIDINList;
        }

        /// <summary>
        /// Applies the same skipping and quoting rules as getSubAcIdINString, using the column
        /// named by myIDColumn.
        /// </summary>
        String getIDINString(DataTable myIdTable,String myIDColumn)
        {
            String strIdIN = string.Empty;
            foreach (DataRow dr in myIdTable.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    if (dr[myIDColumn] != null && dr[myIDColumn] != DBNull.Value
                                          && dr[myIDColumn].ToString() != String.Empty && dr[myIDColumn].ToString() != "")
                    {
                        if (String.IsNullOrEmpty(strIdIN))
                        {
                            strIdIN = "'" + dr[myIDColumn].ToString().Replace("'", "''") + "'";
                        }
                        else
                        {
                            strIdIN = strIdIN + ",'" + dr[myIDColumn].ToString().Replace("'", "''") + "'";
                        }
                    }
                }
            }
            return strIdIN;
        }
        /// <summary>
        /// Builds the key column name as tableName plus "Id". For example, tableName "ConsItem"
        /// gives "SELECT ConsItemId FROM ConsItem WITH (UPDLOCK ROWLOCK) WHERE ConsItemId IN (…)".
        /// Both tableName and lockIDList are inserted as raw text.
        /// </summary>
        public static void lockAnyMast(DataBase dataBase, IDbTransaction tran, String tableName, String lockIDList)
        {
            if (!String.IsNullOrEmpty(lockIDList))
            {
                string cmdStr;
                cmdStr = "SELECT " + tableName 
                    + "Id FROM  " + tableName + " WITH (UPDLOCK ROWLOCK)  WHERE " + tableName + "Id IN (" + lockIDList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdStr);
            }
        }
        /// <summary>
        /// Works like getSubAcLockIdList, but reads the ConsItemID column.
        /// </summary>
        public String getLockConsItemIDList(DataTable consItemIDTable, EntryEnum entry)
        {
            string strAcmastIdINList = String.Empty;
            if (consItemIDTable.Rows.Count != 0)
            {
                strAcmastIdINList = getConsItemIDINString(consItemIDTable);
                if (entry == EntryEnum.Edit)
                {
                    //sometimes deleted ids must be lock
                    DataTable deletedMyIdTable;
                    string strDeletedMyIDINList = string.Empty;
                    deletedMyIdTable = consItemIDTable.GetChanges(DataRowState.Deleted);
                    if (deletedMyIdTable != null)
                    {
                        deletedMyIdTable.RejectChanges();
                        strDeletedMyIDINList = getConsItemIDINString(deletedMyIdTable);
                    }
                    if (!String.IsNullOrEmpty(strDeletedMyIDINList))
                    {
                        if (String.IsNullOrEmpty(strAcmastIdINList))
                        {
                            strAcmastIdINList = strDeletedMyIDINList;
                        }
                        else
                        {
                            strAcmastIdINList = strAcmastIdINList + "," + strDeletedMyIDINList;
                        }
                    }
                }
            }
            return strAcmastIdINList;
        }
        String getConsItemIDINString(DataTable myIdTable)
        {
            String strIdIN = string.Empty;
            foreach (DataRow dr in myIdTable.Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    if (dr["ConsItemID"] != null && dr["ConsItemID"] != DBNull.Value
                                          && dr["ConsItemID"].ToString() != String.Empty && dr["ConsItemID"].ToString() != "")
                    {
                        if (String.IsNullOrEmpty(strIdIN))
                        {
                            strIdIN = "'" + dr["ConsItemID"].ToString().Replace("'", "''") + "'";
                        }
                        else
                        {
                            strIdIN = strIdIN + ",'" + dr["ConsItemID"].ToString().Replace("'", "''") + "'";
                        }
                    }
                }
            }
            return strIdIN;
        }
        /// <summary>
        /// Locks the listed ConsItem rows in tran. The list should come from getLockConsItemIDList
        /// or be quoted in the same way.
        /// </summary>
        public static void lockConsItem(DataBase dataBase, IDbTransaction tran, String consItemIdList)
        {
            if (!String.IsNullOrEmpty(consItemIdList))
            {
                string cmdStr = "SELECT ConsItemId FROM ConsItem WITH (UPDLOCK ROWLOCK) WHERE ConsItemId IN (" + consItemIdList + ")";
                dataBase.ExecuteNonQuery(tran, CommandType.Text, cmdStr);
            }
        }
    }

}
