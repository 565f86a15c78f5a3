/*
 * Moves sync records between this database and a head-office service reached through
 * VPN_ServerHelperDB. To send upward, it takes the oldest pending DataForHo or DataPForHo row
 * under an update lock, hands it to the helper, and marks it IsSync=1 in the same transaction only
 * when the send reports success. To distribute, prepareDsForDataForBR packs a DataSet as
 * schema-bearing XML bytes into a DataForBR header plus one DataForBRDet row per destination
 * location. getDistDSByFactIdAndSendForBr unpacks stored DataForHO bytes and forwards them through
 * sendDataForBR. Each method builds its own DataBase, connection and helper, so no state is kept
 * between calls.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
using System.Collections.Generic;
using VPNConnectionService;

#endregion

namespace DataAccess
{
    public class VPN_HelperDB
    {

        /// <summary>
        /// Sends at most one pending DataForHo row per call, so draining the queue means calling it
        /// until it returns false. Returns the helper's send result. When it is true, the row's
        /// flag and the SyncMast dates are updated in the same transaction as the read.
        /// </summary>
        public bool getDataForHOandUpdate()
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            DataBase dataBase=new DataBase();
            IDbTransaction tran = null;
            bool boolSend = false;
            DataSet dsSelect = null;
            try
            {
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    // The transaction keeps the UPDLOCK taken by the select until commit. Another
                    // caller using the same hint blocks on that row instead of sending it a second
                    // time.
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Orders by SeqNo, then CDT, so the earliest queued row goes first. TOP 1
                    // limits the work to a single row.
                    string strSelect = "SELECT Top 1 * from DataForHo  with (UpdLock, Rowlock) where r=0 and t=0 and isSync=0 order by SeqNo, CDT";
                    dsSelect = dataBase.ExecuteDataset(tran, CommandType.Text, strSelect);
                    // dsSelect is passed even when the select found no rows. The helper's return
                    // value alone decides whether the update branch below runs.
                    boolSend = serverHelper.sendDataForHO(dsSelect);
                    if (boolSend)
                    {
                        // Rows[0] is read without a row-count check. This branch is entered only
                        // after the send reported success.
                        string dataForHoID = dsSelect.Tables[0].Rows[0]["DataForHOId"].ToString();
                        strSelect = "Update DataForHo Set IsSync=1 where DataForHoId='"+dataForHoID+"' and R=0 and T=0 ";
                        dataBase.ExecuteNonQuery(tran, CommandType.Text, strSelect);

                        // The sent row's EDt is stored as SyncMast.TDt, and the current entry date
                        // from GetEntrydt is stored as EDt. Both values go through CleanDateTime
                        // before being placed in the SQL text.
                        string dtNext = Utility.CleanDateTime(dsSelect.Tables[0].Rows[0]["EDt"].ToString());
                        DateTime currentTimestamp = dataBase.GetEntrydt();
                        string dtPrev = Utility.CleanDateTime(currentTimestamp.ToString());
                        // Runs in the same transaction as the IsSync update, so the flag and the
                        // SyncMast dates commit together or not at all.
                        strSelect = "Update SyncMast Set TDt='" + dtNext + "', EDt='" + dtPrev + "' where SyncMastId='#FORBRANCH'";
                        dataBase.ExecuteNonQuery(tran, CommandType.Text, strSelect);
                    }
                    // Commit also runs when the send failed. In that case nothing was changed, and
                    // committing just ends the transaction and releases the row lock.
                    tran.Commit();

                }
            }
            catch
            {
                // A bare throw keeps the original exception and stack trace. The uncommitted
                // transaction is disposed in the finally block.
                throw;

            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }

            return boolSend;
        }

        /// <summary>
        /// Works like getDataForHOandUpdate but for DataPForHo. It uses sendDataPForHO and does not
        /// touch SyncMast.
        /// </summary>
        public bool getDataPForHOandUpdate()
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            DataBase dataBase = new DataBase();
            IDbTransaction tran = null;
            bool boolSend = false;
            DataSet dsSelect = null;
            try
            {
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    // A value of 0 means the P data lives in a separate database named after the
                    // current one with "_P" appended; for example, "Branch" becomes "Branch_P".
                    // The switch comes before BeginTransaction so that the transaction and every
                    // statement run against that database.
                    if (Settings.softwareInfo.IsPDataInSameDB == 0) //// 1==>Same DB 0==> Seperate DB
                    {
                        cnn.ChangeDatabase(cnn.Database + "_P");
                    }

                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);

                    string strSelect = "SELECT Top 1 * from DataPForHo  with (UpdLock, Rowlock) where r=0 and t=0 and isSync=0 order by SeqNo, CDT";
                    dsSelect = dataBase.ExecuteDataset(tran, CommandType.Text, strSelect);
                    boolSend = serverHelper.sendDataPForHO(dsSelect);
                    if (boolSend)
                    {
                        string dataPForHOID = dsSelect.Tables[0].Rows[0]["DataPForHOId"].ToString();
                        strSelect = "Update DataPForHo Set IsSync=1 where DataPForHoId='" + dataPForHOID + "' and R=0 and T=0 ";
                        dataBase.ExecuteNonQuery(tran, CommandType.Text, strSelect);
                    }
                    tran.Commit();

                }
            }
            catch (Exception exe)
            {
                // Wraps the failure in a plain Exception whose message is the full ToString text
                // of the original. Callers therefore cannot catch by the original exception type.
                throw new Exception(exe.ToString());
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }

            return boolSend;
        }

        /// <summary>
        /// This and the following methods up to getIntegerFromHO each create a new
        /// VPN_ServerHelperDB and pass their arguments through unchanged. The class and method
        /// names are strings that the helper receives as given.
        /// </summary>
        public DataSet getDataSetFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getDataSetFromHO(classWithNamespace, methodName, objParameters);
        }

        /// <summary>
        /// objParameters is passed by ref, so any array the helper assigns back reaches the caller.
        /// </summary>
        public void fillServerData(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            serverHelper.fillServerData(classWithNamespace, methodName, ref objParameters);
        }

        /// <summary>
        /// The returned bool comes straight from the helper. sendDataForBR relies on it to decide
        /// whether DataForHo gets marked.
        /// </summary>
        public bool fillServerDataWithStatus(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.fillServerDataWithStatus(classWithNamespace, methodName, ref objParameters);
        }

        public bool getBranchDataSyncStatus(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getBranchDataSyncStatus(classWithNamespace, methodName, ref objParameters);
        }

        public DataSet getServerDataByNotifyID(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerDataByNotifyID(classWithNamespace, methodName, ref objParameters);
        }

        public int getServerIntValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerIntValue(classWithNamespace, methodName, ref objParameters);
        }

        public string getServerStringValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerStringValue(classWithNamespace, methodName, ref objParameters);
        }

        public decimal getServerDecimalValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerDecimalValue(classWithNamespace, methodName, ref objParameters);
        }

        public double getServerDoubleValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerDoubleValue(classWithNamespace, methodName, ref objParameters);
        }

        public DateTime getServerDateTime(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerDateTime(classWithNamespace, methodName, ref objParameters);
        }

        public DataSet getServerDataSet(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerDataSet(classWithNamespace, methodName, ref objParameters);
        }

        /// <summary>
        /// Overload for calls that take no parameters. It uses the helper's two-argument
        /// getServerDataSet.
        /// </summary>
        public DataSet getServerDataSet(string classWithNamespace, string methodName)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerDataSet(classWithNamespace, methodName);
        }

        public bool getServerBoolValue(string classWithNamespace, string methodName, ref object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getServerBoolValue(classWithNamespace, methodName, ref objParameters);
        }

        /// <summary>
        /// Unlike the ref overloads above, the parameter array here is passed by value.
        /// </summary>
        public string saveToBusiness(string classWithNamespace, string methodName, object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.saveToBusiness(classWithNamespace, methodName, objParameters);
        }

        public string getStringFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getStringFromHO(classWithNamespace, methodName, objParameters);
        }

        public int getIntegerFromHO(string classWithNamespace, string methodName, object[] objParameters)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getIntegerFromHO(classWithNamespace, methodName, objParameters);
        }

        /// <summary>
        /// Reads the AnyValue config entry with code CURL. Returns an empty string when no row
        /// matches (null) or when the value is DBNull.
        /// </summary>
        public string getVPN_URL()
        {
            object obj;
            try
            {
                DataBase dataBase=new DataBase();
                // Only rows with R=0 and T=0 are considered. If several rows match, ExecuteScalar
                // takes the first column of the first row.
                string sql = "Select AnyValue from ConfigSub where ConfigMastId='#CM644' and ConfigCode='CURL' and R=0 and T=0 ";
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    obj = dataBase.ExecuteScalar(cnn, CommandType.Text, sql);
                }
            }
            catch (Exception exe)
            {
                throw exe;
            }

            if (obj != DBNull.Value && obj != null)
                return obj.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Same lookup as getVPN_URL, but for config code NURL.
        /// </summary>
        public string getNotify_URL()
        {
            object obj;
            try
            {
                DataBase dataBase = new DataBase();
                string sql = "Select AnyValue from ConfigSub where ConfigMastId='#CM644' and ConfigCode='NURL' and R=0 and T=0 ";
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    obj = dataBase.ExecuteScalar(cnn, CommandType.Text, sql);
                }
            }
            catch (Exception exe)
            {
                throw exe;
            }

            if (obj != DBNull.Value && obj != null)
                return obj.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Passes the entry date to the helper and returns its string result unchanged.
        /// </summary>
        public string checkBranch(DateTime dtEntryDt)
        {
            VPN_ServerHelperDB serverHelper=new VPN_ServerHelperDB();
            return serverHelper.checkBranch(dtEntryDt);
        }

        /// <summary>
        /// Availability is decided entirely by the helper; nothing is checked locally.
        /// </summary>
        public bool isVpnAvailable()
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.isVpnAvailable();
        }



        /// <summary>
        /// Returns LastDt for one DataFromHo row as text. Both no row (null) and a NULL column give
        /// an empty string, because DBNull.Value.ToString() is empty.
        /// </summary>
        public string getLastDateById(string strDataFromHoId)
        {
            // The id goes through escapeSqlValue before being concatenated into the SQL text.
            // Settings.dbNoLockString is inserted between the table name and WHERE.
            string sqlText = "SELECT LastDt FROM DataFromHo " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 and DataFromHoId = '" + escapeSqlValue(strDataFromHoId) + "'";
            
            object obj;
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                obj = dataBase.ExecuteScalar(cnn, CommandType.Text, sqlText);
            }
            if (obj != null)
                return obj.ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Both values are escaped and placed in the SQL. Unlike the read in getLastDateById, the
        /// WHERE clause has no R/T filter.
        /// </summary>
        public void updateLastDateById(string strDataFromHoId, string strDt)
        {
            string sqlText = "update DataFromHo set LastDt  = '" + escapeSqlValue(strDt) + "' WHERE  DataFromHoId = '" + escapeSqlValue(strDataFromHoId)+"'";
            
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                // ExecuteScalar is used to run an UPDATE, and its result is discarded.
                dataBase.ExecuteScalar(cnn, CommandType.Text, sqlText);
            }
            
        }

        /// <summary>
        /// Runs inside the caller's transaction. It appends every row of strTable with T=0 and the
        /// given cleaned EDt into the same-named table of dataForHoDS. Repeated calls for different
        /// tables or dates accumulate into one DataSet.
        /// </summary>
        public void fillDSForHO(DataSet dataForHoDS, string strTable, string strEDt, IDbTransaction tran)
        {
            DataBase dataBase = new DataBase();

            string sqlText = " Select * from " + strTable + " WHERE T = 0 and EDt='" + Utility.CleanDateTime(strEDt) + "'";
            DataSet ds = dataBase.ExecuteDataset(tran, CommandType.Text, sqlText);
            if (dataForHoDS.Tables.Contains(strTable))
            {
                // DataTable.Merge adds rows, and by default also adds missing columns. If a
                // primary key is defined, rows with a matching key are merged rather than
                // duplicated.
                dataForHoDS.Tables[strTable].Merge(ds.Tables[0]);
            }
            else
            {
                // A new empty table is created first; the Merge below then brings in both schema
                // and rows.
                dataForHoDS.Tables.Add(strTable);
                dataForHoDS.Tables[strTable].Merge(ds.Tables[0]);
            }
            
        }

        /// <summary>
        /// Returns the head-office date string exactly as the helper provides it.
        /// </summary>
        public string getHOServerDt()
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getHOServerDt();
        }

        /// <summary>
        /// strCondi is appended verbatim after "and", so it must be a complete SQL boolean
        /// expression. EntryType shows 'Edit' when IsNewData is 0 and 'New' otherwise, and rows are
        /// ordered by EDt.
        /// </summary>
        public DataSet getDataForHo(string strCondi)
        {
            string strSelect = " SELECT DataForHOId, FactTable, FactTableID, case IsNewData when 0 then 'Edit' else 'New' end as EntryType, CDt as Last_Update_Date FROM DataForHO " + Settings.dbNoLockString +
                                    " WHERE R = 0 AND T = 0 and " + strCondi + " order by EDt";

            DataSet returnDS = new DataSet();
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                returnDS = dataBase.ExecuteDataset(cnn, CommandType.Text, strSelect);
            }
            return returnDS;
        }

        /// <summary>
        /// Same pattern as getDataForHo, but over DataFromHO. It returns each DataSetType with its
        /// lastDt, and strCondi is again inserted verbatim.
        /// </summary>
        public DataSet getDataFromHo(string strCondi)
        {
            string strSelect = " SELECT DataSetType as Particulars, lastDt as Last_Update_Date FROM DataFromHO" + Settings.dbNoLockString +
                                    " WHERE R = 0 AND T = 0 and " + strCondi + " order by EDt";

            DataSet returnDS = new DataSet();
            DataBase dataBase = new DataBase();
            using (IDbConnection cnn = dataBase.GetConnection())
            {
                returnDS = dataBase.ExecuteDataset(cnn, CommandType.Text, strSelect);
            }
            return returnDS;
        }
        /// <summary>
        /// Writes the prepared DataSet as additions inside one transaction. It returns true on
        /// success and otherwise throws a DALException that carries the dataset, so it never
        /// returns false.
        /// </summary>
        public bool updateDataForBR(DataSet dataForBranchDS)
        {
            bool isSuccess = false;
            IDbTransaction tran = null;
            DataBase dataBase = new DataBase();
            try
            {
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.UpdateDataset(dataForBranchDS, EntryEnum.Add, tran);
                    tran.Commit();
                    isSuccess = true;
                }

            }
            catch (Exception e)
            {

                // " [Updatefailure]" is appended to the original message, and the original
                // exception is kept as the inner exception.
                throw new DALException(e.Message + " [Updatefailure]", e, dataForBranchDS);
            }

            return isSuccess;
        }

        /// <summary>
        /// Runs DataBase.prepareDsForUpdation for the DataForBR table in add mode.
        /// prepareDsForDataForBR calls it on the DataSet it builds before returning it.
        /// </summary>
        public void prepareDSForUpdation(DataSet distDS)
        {
            DataBase dataBase = new DataBase();
            dataBase.prepareDsForUpdation(distDS, "DataForBR", EntryEnum.Add);
        }

        /// <summary>
        /// Returns the unsynced DataForBRDet rows for one notify id and one destination location,
        /// oldest header CDt first. Each result row carries the header's serialized ByteData.
        /// </summary>
        public DataSet getDistDataForBR(string strNotifyId, string strDistLocId)
        {
            DataSet returnDS = new DataSet();
            try
            {
                string strSelect = " select DataForBR.DataForBRID, DataForBR.ByteData, DataForBR.NotifyID, DataForBRDet.DataForBRDetID " +
                                    " from DataForBR with (UpdLock, Rowlock) inner join dataforbrdet on dataforbr.dataforbrid=dataforbrdet.dataforbrid " +
                                    " where DataForBR.R = 0 and DataForBR.T=0 and DataForBrDet.R=0 and DataForBRDet.IsSync=0 " +
                                    " and DataForBR.NotifyId='" + escapeSqlValue(strNotifyId) + "' and DataForBRDet.DistLocId='" + escapeSqlValue(strDistLocId) + "' order by DataForBR.CDt ";
                DataBase dataBase = new DataBase();
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    returnDS = dataBase.ExecuteDataset(cnn, CommandType.Text, strSelect);
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, returnDS);
            }

            return returnDS;
        }

        /// <summary>
        /// Like getDistDataForBR, but the caller's strCondi replaces the notify-id filter and is
        /// inserted verbatim. Also unlike getDistDataForBR, there is no DataForBRDet.R=0 filter.
        /// </summary>
        public DataSet getDistDataForBRByCondi(string strCondi,string strDistLocID)
        {
            DataSet returnDS = new DataSet();
            try
            {
                string strSelect = " select DataForBR.DataForBRID, DataForBR.ByteData, DataForBR.NotifyID, DataForBRDet.DataForBRDetID " +
                                    " from DataForBR with (UpdLock, Rowlock) inner join dataforbrdet on dataforbr.dataforbrid=dataforbrdet.dataforbrid " +
                                    " where DataForBR.R = 0 and DataForBR.T=0 and DataForBRDet.IsSync=0 and " + strCondi +
                                    " and DataForBRDet.DistLocId='" + escapeSqlValue(strDistLocID) + "' order by DataForBR.CDt";
                DataBase dataBase = new DataBase();
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    returnDS = dataBase.ExecuteDataset(cnn, CommandType.Text, strSelect);
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, returnDS);
            }

            return returnDS;
        }

        /// <summary>
        /// Hands the whole DataSet to MergeMasterData. It returns true, or throws a DALException
        /// that carries the dataset.
        /// </summary>
        public bool MergeDistData(DataSet mergeDistDS)
        {
            bool isSuccess = false;
            try
            {
                DataBase dataBase=new DataBase();
                dataBase.MergeMasterData(mergeDistDS);
                isSuccess = true;
            }
            catch (Exception e)
            {

                throw new DALException(e.Message + " [Updatefailure]", e, mergeDistDS);
            }

            return isSuccess;
        }


        /// <summary>
        /// Marks one DataForBRDet row as synced and stamps its EDt. It uses CleanDate on the entry
        /// date, not the CleanDateTime used elsewhere in this class.
        /// </summary>
        public bool setSyncStatusById(string strDataForBRDetId)
        {
            bool isSuccess = false;
            try
            {
                DataBase dataBase = new DataBase();
                DateTime entryDate = dataBase.GetEntrydt();

                string dt = Utility.CleanDate(entryDate.ToString());
                string strSql = " update DataForBRDet set IsSync=1, EDt='" + dt + "' where DataForBRDet.DataForBRDetId='" + escapeSqlValue(strDataForBRDetId) + "'";
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    dataBase.ExecuteNonQuery(cnn, CommandType.Text, strSql);
                    isSuccess = true;
                }

            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

            return isSuccess;
        }

        /// <summary>
        /// Returns a listing of one header's destinations with IsSync shown as Yes or No. Because
        /// LocSec is joined with an inner join, a detail row whose DistLocId has no LocSec row is
        /// left out.
        /// </summary>
        public DataSet getDataForBRList(string strNotifyID, string factTableId)
        {
            DataSet returnDS = new DataSet();
            try
            {
                string strSelect = " select DataForBR.DataForBRID, DataForBR.NotifyID, DataForBR.EDt as SyncDt, " +
                                    " DataForBR.FactTable, DataForBRDet.DataForBRDetID, DataForBRDet.DistLocId, LocSec.Name, " +
                                    " case DataForBRDet.IsSync when 0 then 'No' else 'Yes' end as IsSync from DataForBR " +
                                    " inner join DataForBRDet on DataForBR.DataForBRId=DataForBRDet.DataForBRId " +
                                    " inner join LocSec on LocSec.LocSecId = DataForBRDet.DistLocId " +
                                    " where DataForBR.R = 0 and DataForBR.T=0 and " +
                                    " DataForBR.NotifyId='" + escapeSqlValue(strNotifyID) + "' and DataForBR.FactTableId='" + escapeSqlValue(factTableId) + "'";
                DataBase dataBase = new DataBase();
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    returnDS = dataBase.ExecuteDataset(cnn, CommandType.Text, strSelect);
                }

            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, returnDS);
            }

            return returnDS;

        }

        /// <summary>
        /// Returns true when at least one active DataForBR row exists for the notify id and fact
        /// id. Only whether the scalar is null is checked.
        /// </summary>
        public bool isDataSyncToHo(string strNotifyID, string factTableId)
        {
            object obj = null;

            try
            {
                string strSelect = " select DataForBRID from DataForBR where R=0 and T=0 and " +
                                    " NotifyId='" + escapeSqlValue(strNotifyID) + "' and FactTableId='" + escapeSqlValue(factTableId) + "'";
                DataBase dataBase = new DataBase();
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                    obj = dataBase.ExecuteScalar(cnn, CommandType.Text, strSelect);
                }

            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
            if (obj != null)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Builds a DataForBrDS holding one DataForBR header, with the branch DataSet serialized
        /// into ByteData, plus one DataForBRDet row per destination location. When the input is
        /// null, has no tables, or the fact table has no rows, the empty DataForBrDS is returned.
        /// </summary>
        public DataSet prepareDsForDataForBR(DataSet branchDS, string factTableName, string factTableNameId, string notifyID)
        {
            DataForBrDS dataForBrDS=new DataForBrDS();
            try
            {
                // Tables[factTableName] is indexed after only a table-count check. If that table
                // is absent, the failure is rethrown at the catch below.
                if (branchDS != null && branchDS.Tables.Count > 0 && branchDS.Tables[factTableName].Rows.Count > 0)
                {
                    // Read-only columns are removed from a copy while the loops walk the original.
                    // Removing them from the collection being enumerated would throw.
                    DataSet copyBranchDS = branchDS.Copy();
                    ControlDB controlDB = new ControlDB();

                    foreach (DataTable dt in branchDS.Tables)
                    {
                        foreach (DataColumn dc in dt.Columns)
                        {
                            if (dc.ReadOnly)
                            {
                                copyBranchDS.Tables[dt.TableName].Columns.Remove(dc.ColumnName);
                            }
                        }
                    }

                    string primaryid = controlDB.newPrimaryIDSmall("DataForBR");
                    string seqNo = controlDB.newSequenceID("DataForBR");
                    // Every header field is taken from the first row of the fact table, even when
                    // that table has more rows.
                    DataRow dr = copyBranchDS.Tables[factTableName].Rows[0];
                    string tNo = dr["TNo"].ToString();
                    if (String.IsNullOrEmpty(tNo))
                    {
                        // A row without a TNo gets a new transaction number from TranDB.
                        tNo = TranDB.getTranNo();
                    }
                    string factEdt = dr["Edt"].ToString();
                    string factTableNameIdValue = dr[factTableNameId].ToString();

                    // The comparison ignores case. For ratemast, the header id reuses the fact
                    // row's id instead of the newly generated primary id.
                    if (factTableName.ToLower() == "ratemast")
                    {
                        primaryid = factTableNameIdValue;
                    }

                    string locId = dr["LocID"].ToString();
                    string phId = dr["PhID"].ToString();


                    DataBase dataBase = new DataBase();
                    DateTime entryDate = dataBase.GetEntrydt();
                    MemoryStream dataStream = new MemoryStream();
                    // WriteSchema stores the table structure along with the data. That lets
                    // getDistDSByFactIdAndSendForBr rebuild the DataSet with ReadXml and
                    // XmlReadMode.ReadSchema.
                    copyBranchDS.WriteXml(dataStream, XmlWriteMode.WriteSchema);
                    byte[] byteData = dataStream.ToArray();

                    DataRow drow;
                    drow = dataForBrDS.Tables["DataForBR"].NewRow();
                    drow["DataForBrId"] = primaryid;
                    drow["FactTableId"] = factTableNameIdValue;
                    drow["EDT"] = entryDate;
                    drow["LocId"] = locId;
                    drow["PhId"] = phId;
                    drow["FactTable"] = factTableName;
                    drow["TNo"] = tNo;
                    drow["FactEdt"] = factEdt;
                    drow["ByteData"] = byteData;
                    drow["SeqNo"] = seqNo;
                    drow["NotifyID"] = notifyID;
                    dataForBrDS.Tables["DataForBR"].Rows.Add(drow);

                    LocDB locDB = new LocDB();
                    DataSet locDS = locDB.getLocationsIncludeExtentionCounter();
                    if (locDS != null && locDS.Tables.Count > 0 && locDS.Tables[0].Rows.Count > 0)
                    {
                        // One base id is shared by all detail rows and given a running suffix.
                        string primaryidDet = controlDB.newPrimaryIDSmall("DataForBRDet");
                        int i = 1;
                        foreach (DataRow drLocdest in locDS.Tables[0].Rows)
                        {
                            // The location matching ActivePHID is skipped, and i grows only for
                            // included rows. For example, with locations A, PH and B, where PH is
                            // active, A gets base_1 and B gets base_2.
                            if (drLocdest["LocSecID"].ToString() != Settings.companyInfo.ActivePHID)
                            {
                                DataRow drDet;
                                drDet = dataForBrDS.Tables["DataForBRDet"].NewRow();
                                string primaryidDetVal = primaryidDet + "_" + i.ToString();
                                drDet["DataForBrDetId"] = primaryidDetVal;
                                drDet["EDT"] = entryDate;
                                drDet["LocId"] = locId;
                                drDet["PhId"] = phId;
                                drDet["TNo"] = tNo;
                                drDet["DataForBrId"] = primaryid;
                                drDet["DistLocId"] = drLocdest["LocSecId"].ToString();
                                drDet["IsSync"] = 0;
                                dataForBrDS.Tables["DataForBRDet"].Rows.Add(drDet);

                                i = i + 1;
                            }
                        }
                    }
                    // The DataSet is prepared only when a header was built. The empty-input path
                    // returns it unprepared.
                    prepareDSForUpdation(dataForBrDS);
                }


            }
            catch (Exception e)
            {

                throw new Exception(e.ToString());
            }

            return dataForBrDS;
        }



        /// <summary>
        /// Forwards the first unsynced DataForHO row for the given fact to the distribution
        /// service. On success, it sets that row's IsSync to 2 in the same transaction. Returns
        /// false when no row matches or the send fails.
        /// </summary>
        public bool getDistDSByFactIdAndSendForBr(string factTableName, string strFactTableID)
        {
            bool isSuccess = false;
            IDbTransaction tran = null;
            DataBase dataBase = new DataBase();

            try
            {
                // Both values are escaped before being concatenated. UPDLOCK and ROWLOCK keep the
                // selected rows locked for the rest of the transaction.
                string strSelect = " select * from DataForHO with (UpdLock, Rowlock) where FactTableId='" + escapeSqlValue(strFactTableID) + "' and IsSync=0 and FactTable='" + escapeSqlValue(factTableName) + "'";
                using (IDbConnection cnn = dataBase.GetConnection())
                {
                     tran = cnn.BeginTransaction(IsolationLevel.ReadCommitted);

                    DataSet dataForHODS = dataBase.ExecuteDataset(tran, CommandType.Text, strSelect);
                    if (dataForHODS != null && dataForHODS.Tables.Count > 0 && dataForHODS.Tables[0].Rows.Count > 0)
                    {
                        DataRow dr = dataForHODS.Tables[0].Rows[0];
                        DataSet distDS = new DataSet();
                        string dataForHOID = dr["DataForHOId"].ToString();
                        // The byteData column is cast to byte[]. It is read as XML with schema,
                        // which is the format prepareDsForDataForBR writes.
                        MemoryStream memStr = new MemoryStream((byte[])(dr["byteData"]));
                        distDS.ReadXml(memStr, XmlReadMode.ReadSchema);
                        // Commit happens only inside the success branch. On a failed send or when
                        // no row matches, the transaction is just disposed in the finally block.
                        if (sendDataForBR(distDS))
                        {
                            // The value 2 is set here, while getDataForHOandUpdate sets 1 for the
                            // same table.
                            strSelect = "Update DataForHo Set IsSync=2 where DataForHoId='" + dataForHOID + "' and R=0 and T=0 ";
                            dataBase.ExecuteNonQuery(tran, CommandType.Text, strSelect);
                            tran.Commit();
                            isSuccess = true;
                        }
                    }
                }

            }
            catch (Exception e)
            {

                // The new exception takes the caught exception's message and its InnerException,
                // not the caught exception itself.
                throw new Exception(e.Message,e.InnerException);
            }
            finally
            {
                if (tran != null)
                    tran.Dispose();
            }

            return isSuccess;
        }

        /// <summary>
        /// Sends the DataSet as the single parameter to the remote method updateDataForBR on
        /// BusinessRules.VPN_Helper. The status comes from fillServerDataWithStatus.
        /// </summary>
        public bool sendDataForBR(DataSet distDS)
        {
            object[] objParameters = { distDS };
            return fillServerDataWithStatus("BusinessRules.VPN_Helper", "updateDataForBR", ref objParameters);
        }

        /// <summary>
        /// Returns the helper's DataSet for the given DataForHo id unchanged.
        /// </summary>
        public DataSet getUpdateDSDataForHoByID(string strDataForHoId)
        {
            VPN_ServerHelperDB serverHelper = new VPN_ServerHelperDB();
            return serverHelper.getUpdateDSDataForHoByID(strDataForHoId);
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for
        /// example, a'b becomes a''b. Null stays null, and string concatenation turns it into an
        /// empty string.
        /// </summary>
        private static string escapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
