/*
 * Posts a dataset into a table the caller names, then runs extra SQL in the same transaction. It
 * also lists canceled and deleted bill masters and looks up cancel rules by fact ID. post always
 * uses EntryEnum.Add and runs the caller's update statement. When the dataset holds a Billmast
 * table whose first row has VoFormType 1, post also resets the AcMast rows linked to that bill and
 * sends them on through VPN_HelperDB. The two list queries splice in a caller condition, while
 * getByFactID escapes its key.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
using System.Data.SqlTypes;


namespace DataAccess
{
    public class CancelRuleDB
    {

        /// <summary>
        /// updtString runs as raw SQL after the dataset writes. The same variable is then reused
        /// for the AcMast statement. The method returns true once the commit succeeds.
        /// </summary>
        public bool post(DataSet baseTempDS,string baseTempFactTblName ,string baseTempFactTblFieldName,string updtString)
        {
            // Starts empty and is filled only in the Billmast branch, so head-office data for
            // AcMast is sent only in that case.
            DataSet dataForHoDS = new DataSet(); 
            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                // Runs before the transaction begins. The name is read back from the dataset's own
                // table, so that table must exist: the name indexer returns null for a missing
                // table and .TableName then throws.
                dbObject.prepareDsForUpdation(baseTempDS, baseTempDS.Tables[baseTempFactTblName].TableName, EntryEnum.Add);
                // The try/catch below guards only Commit. Exceptions from the updates between here
                // and there propagate directly out of the using block.
                IDbTransaction tran = objConn.BeginTransaction(IsolationLevel.ReadCommitted);
                dbObject.TrackUpdate(baseTempDS, EntryEnum.Add, tran, baseTempFactTblName, baseTempFactTblFieldName);
                dbObject.UpdateDataset(baseTempDS, EntryEnum.Add, tran, baseTempFactTblName, baseTempFactTblFieldName);
                dbObject.UpdateDataForHO(baseTempDS, EntryEnum.Add, tran, baseTempFactTblName, baseTempFactTblFieldName);

                // Runs after the dataset writes on the same transaction, so it sees their
                // uncommitted changes.
                dbObject.ExecuteNonQuery(tran, CommandType.Text, updtString);


                // Contains is checked first, so the && short-circuit prevents indexing a missing
                // table. Rows[0] requires at least one row. VoFormType must parse as an integer or
                // int.Parse throws. For example, "1" enters the branch and "2" skips it.
                if ((baseTempDS.Tables.Contains("Billmast")) && int.Parse(baseTempDS.Tables["Billmast"].Rows[0]["VoFormType"].ToString()) == 1)
                {

                    // The bill's EdT goes through Utility.CleanDateTime and is then embedded as a
                    // quoted literal.
                    string localEDt = Utility.CleanDateTime(baseTempDS.Tables["Billmast"].Rows[0]["EdT"].ToString());
                     // Every AcMast row that points at this bill gets BillMastId set to null,
                     // IsClosed set to 0, and Edt set to the bill's cleaned EdT.
                     updtString =
                    "UPDATE AcMast SET BillMastId = null,IsClosed = 0,  Edt ='" + localEDt + "' WHERE AcMast.BillmastId = '" + EscapeSql(Convert.ToString(baseTempDS.Tables["Billmast"].Rows[0]["BillmastId"])) + "'";

                    //updatión in db and also updating 
                    dbObject.ExecuteNonQuery(tran, CommandType.Text, updtString);

                    // Passes tran and localEDt so the lookup runs inside the same transaction. The
                    // collected AcMast data is then pushed with UpdateDataForHO as an Add, keyed
                    // on AcMastId.
                    fillDSForHO(dataForHoDS, "AcMast", localEDt, tran);
                    dbObject.UpdateDataForHO(dataForHoDS, EntryEnum.Add, tran, "AcMast", "AcMastId");
                }


                // If Commit fails, the transaction is rolled back and the exception is rethrown.
                // finally disposes the transaction on both paths.
                try
                {
                    tran.Commit();
                    return true;
                }
                catch (Exception e)
                {
                    tran.Rollback();
                    throw e;
                }
                finally
                {
                    tran.Dispose();
                }

            }
        }

        /// <summary>
        /// Thin pass-through to VPN_HelperDB.fillDSForHO using the caller's transaction.
        /// </summary>
        void fillDSForHO(DataSet dataForHoDS, string strTable, string strEDt, IDbTransaction tran)
        {
            VPN_HelperDB vpnObj = new VPN_HelperDB();
            vpnObj.fillDSForHO(dataForHoDS, strTable, strEDt, tran);
        }

        /// <summary>
        /// strCondi is inserted after WHERE unchanged. The joins are inner joins, so a row is
        /// dropped when its mid or VcTypeSubId has no MenuItem or VoucherBillType row with T = 0
        /// and R = 0. ISNULL turns a null type name into a single space. The newest rows by edt
        /// come first.
        /// </summary>
        public DataSet getCancelTranMastlst(string strCondi)
        {
            DataBase dbObject = new DataBase();
            string commandText = "SELECT CanceledBillMast.BillmastId,CanceledBillMast.Dt,CanceledBillMast.edt, CanceledBillMast.BillNo,CanceledBillMast.VcTypeSubId," +
                                 "ISNULL(VoucherBillType.Name,' ') AS VcTypeSubName, CanceledBillMast.un,CanceledBillMast.uid, " +
                                 "CanceledBillMast.mid,CanceledBillMast.TotCr,CanceledBillMast.UCID, CanceledBillMast.LocId,MenuItem.MenuName,MenuItem.parentID,MenuItem.FormID, " +
                                 "MenuItem.AuthenticationModule " +
                                 "FROM CanceledBillMast  " + Settings.dbNoLockString + "  INNER JOIN  MenuItem  " + Settings.dbNoLockString + "  ON " +
                                 "CanceledBillMast.mid = MenuItem.MenuItemID AND MenuItem.T=0 AND MenuItem.R=0 INNER JOIN VoucherBillType  " + Settings.dbNoLockString + "  ON " +
                                 "CanceledBillMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R=0 AND VoucherBillType.T=0 " +
                                 "WHERE " + strCondi +
                                 " ORDER BY CanceledBillMast.edt DESC";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                // The DataSet is returned from inside the using block, and the connection is
                // disposed once the query has finished.
                return dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
        }

        /// <summary>
        /// Same shape as getCancelTranMastlst but reads DeletedBillMast, and also returns
        /// DelAppUserName and DelFullName.
        /// </summary>
        public DataSet getDeletedTranMastlst(string strCondi)
        {
            DataBase dbObject = new DataBase();
            string commandText = "SELECT DeletedBillMast.BillmastId,DeletedBillMast.Dt,DeletedBillMast.edt, DeletedBillMast.BillNo,DeletedBillMast.VcTypeSubId," +
                                 "ISNULL(VoucherBillType.Name,' ') AS VcTypeSubName, DeletedBillMast.un,DeletedBillMast.uid, " +
                                 "DeletedBillMast.mid,DeletedBillMast.TotCr,DeletedBillMast.UCID, DeletedBillMast.LocId,MenuItem.MenuName,MenuItem.parentID,MenuItem.FormID, " +
                                 "MenuItem.AuthenticationModule, DeletedBillMast.DelAppUserName,DeletedBillMast.DelFullName " +
                                 " FROM DeletedBillMast  " + Settings.dbNoLockString + "  INNER JOIN  MenuItem  " + Settings.dbNoLockString + "  ON " +
                                 "DeletedBillMast.mid = MenuItem.MenuItemID AND MenuItem.T=0 AND MenuItem.R=0 INNER JOIN VoucherBillType  " + Settings.dbNoLockString + "  ON " +
                                 "DeletedBillMast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R=0 AND VoucherBillType.T=0 " +
                                 "WHERE " + strCondi +
                                 " ORDER BY DeletedBillMast.edt DESC";
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                return dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
        }

        public DataSet getByFactID(string factID)
        {
            // The left outer join keeps cancel rules whose ReasonId has no AllMast row; those rows
            // come back with CancelRuleName null. Only rules with R = 0 and T = 0 for the given
            // FactId are returned.
            string commandText =
                    "SELECT CancelRule.CancelRuleID, CancelRule.Reason, CancelRule.ReasonId, AllMast.Name AS CancelRuleName " +
                    " FROM CancelRule " + Settings.dbNoLockString + " LEFT OUTER JOIN AllMast " + Settings.dbNoLockString + " ON CancelRule.ReasonId = AllMast.AllMastId " +
                    " WHERE CancelRule.R = 0 AND CancelRule.T = 0 AND CancelRule.FactId ='" + EscapeSql(factID) + "'";

            DataSet dSet;
            DataBase dbObject = new DataBase();
            using (IDbConnection objConn = dbObject.GetConnection())
            {
                dSet = dbObject.ExecuteDataset(objConn, CommandType.Text, commandText);
            }
            return dSet;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted SQL literal; null passes
        /// through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


    }
}
