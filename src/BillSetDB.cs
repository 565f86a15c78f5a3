/*
 * Saves a bill-type master record and answers lookups for bill-type settings. post runs inside one
 * ReadCommitted transaction: it checks for a duplicate name, records the change, rebuilds the
 * AllList rows that link the record to its parent chain, then writes AllList before AllMast. Most
 * lookups build a SQL string with escapeSql-quoted ids, run it on a fresh connection and either
 * return the DataSet or turn a scalar into a string or number. When no row matches, they return an
 * empty string or zero.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Common.Model;
using Common;

namespace DataAccess
{
    public class BillSetDB
    {
        public BillSetDB()
        {
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside one quoted SQL literal; for example
        /// a'b becomes a''b. A null input returns null, which string concatenation then treats as
        /// empty, so the literal becomes ''.
        /// </summary>
        private static string escapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Expects ds to hold at least one Allmast row and one LogMast row, with row 0 of each
        /// being the record being saved. It returns true on commit; any failure, including the
        /// "DUPLICATE NAME" check, is thrown to the caller.
        /// </summary>
        public bool post(BillSetDS ds, EntryEnum entry)
        {
            DataBase db = new DataBase();
            AllmastDB allmastDB = new AllmastDB();
            IDbTransaction tran = null;

            try
            {
                AllListDS allListDS = new AllListDS();
                // A new record gets a fresh transaction number before prepareDsForUpdation runs,
                // so that preparation sees the final TNo.
                if (entry == EntryEnum.Add)
                {
                    this.replanceTranNo(ds);
                }

                db.prepareDsForUpdation(ds, "Allmast", entry);

                using (IDbConnection cn = db.GetConnection())
                {
                    // Every write below uses this one transaction, so either all of the AllList
                    // and AllMast changes are committed or none are.
                    tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);

                    // The name check runs inside the transaction, before any write.
                    if (allmastDB.validateDuplicateName(ds.Tables["Allmast"].Rows[0], entry, tran, db) == false)
                    {
                        throw new Exception("DUPLICATE NAME");
                    }

                    db.TrackUpdate(ds, entry, tran, "Allmast", "AllmastId");
                    // Add builds new AllList rows; Edit loads and marks the existing ones for
                    // deletion, then builds new ones; Delete only marks the existing ones. All of
                    // these changes go into allListDS, which is written further down.
                    switch (entry)
                    {
                        case EntryEnum.Add:

                            allmastDB.prepareAllList(ds.Tables["Allmast"], allListDS);
                            break;
                        case EntryEnum.Edit:

                            this.deleteAllList(ds.Tables["Allmast"].Rows[0]["AllmastId"].ToString(), allListDS);
                            allmastDB.prepareAllList(ds.Tables["Allmast"], allListDS);
                            break;
                        case EntryEnum.Delete:

                            this.deleteAllList(ds.Tables["Allmast"].Rows[0]["AllmastId"].ToString(), allListDS);
                            break;
                    }

                    // The log description is copied from the record's Name, so the LogMast row
                    // describes the record being saved.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["Allmast"].Rows[0]["Name"];

                    // allListDS is created fresh on each call, so adding this key cannot collide
                    // with an earlier one.
                    allListDS.ExtendedProperties.Add("PrepareDSForUpdation", true);
                    // AllList rows are written and sent to UpdateDataForHO before the AllMast row,
                    // all within the same transaction.
                    db.UpdateDataset(allListDS, entry, tran, "AllList", "AllListId");
                    db.UpdateDataForHO(allListDS, entry, tran, "AllList", "AllListId");

                    db.UpdateDataset(ds, entry, tran, "AllMast", "AllMastId");
                    db.UpdateDataForHO(ds, entry, tran, "AllMast", "AllMastId");

                    tran.Commit();
                    return true;
                }
            }
            catch (Exception rtnError)
            {
                throw rtnError;
            }
            finally
            {
                // Disposal runs whether or not Commit was reached, so the transaction is always
                // released, including when an exception is thrown.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

        public void fillByID(BillSetDS ds, string allMastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.FillDatasetByID(ds, cn, "AllMastId", allMastId);
            }
        }

        /// <summary>
        /// Only row 0 of AllMast receives the new number.
        /// </summary>
        private void replanceTranNo(BillSetDS ds)
        {
            string tranNo = TranDB.getTranNo();

            ds.Tables["AllMast"].Rows[0]["TNo"] = tranNo;

        }
        /// <summary>
        /// Builds one AllList row for the record's direct parent, with Slno 1, then one row for
        /// each further ancestor, with Slno increasing by 1. Every row carries the record's own
        /// AllMastId. For example, a record X under parent P, where P sits under G and G has no
        /// parent, yields (X,P,1) and (X,G,2). The loop ends only when getParentById returns an
        /// empty string.
        /// </summary>
        private void prepareAllList(BillSetDS ds, AllListDS allListDS)
        {
            int slno = 1;
            DataRow row;
            DataTable tblAllList = allListDS.Tables["AllList"];

            row = tblAllList.NewRow();

            // Every row of this batch shares the record's Edt, parsed from its string form.
            DateTime edt = DateTime.Parse(ds.Tables["Allmast"].Rows[0]["Edt"].ToString());

            ControlDB controlDB = new ControlDB();
            // Each row gets its own new primary id from ControlDB.
            row["AllListId"] = controlDB.NewPrimaryId("AllList");

            row["AllParentId"] = ds.Tables["Allmast"].Rows[0]["AllParentId"];
            row["AllMastId"] = ds.Tables["Allmast"].Rows[0]["AllmastId"];
            row["Tno"] = ds.Tables["Allmast"].Rows[0]["Tno"];
            row["Slno"] = slno;

            row["T"] = 0;
            row["R"] = 0;

            row["LocId"] = ds.Tables["Allmast"].Rows[0]["LocId"];
            row["Edt"] = edt;

            tblAllList.Rows.Add(row);

            string allMastParentId = getParentById(ds.Tables["Allmast"].Rows[0]["AllParentId"].ToString());
            string allMastId = ds.Tables["Allmast"].Rows[0]["AllmastId"].ToString();

            while (allMastParentId != string.Empty)
            {
                slno += 1;
                row = tblAllList.NewRow();

                row["AllListId"] = controlDB.NewPrimaryId("AllList");
                row["LocId"] = ds.Tables["Allmast"].Rows[0]["LocId"];
                row["Tno"] = ds.Tables["AllMast"].Rows[0]["Tno"];
                row["AllParentId"] = allMastParentId;
                row["AllMastId"] = allMastId;
                row["Slno"] = slno;

                row["R"] = 0;
                row["T"] = 0;
                row["Edt"] = edt;

                tblAllList.Rows.Add(row);

                // Moves one level up the chain; an ancestor whose AllParentId is NULL or missing
                // returns an empty string and stops the loop.
                allMastParentId = this.getParentById(allMastParentId);
            }
        }

        /// <summary>
        /// Loads the existing AllList rows for the record on a separate connection, outside post's
        /// transaction. It then marks them for deletion, so they are removed only when allListDS is
        /// written.
        /// </summary>
        private void deleteAllList(string allmastId, AllListDS allListDS)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.FillDatasetByID(allListDS, cn, "AllMastId", allmastId);
            }

            SmUtils.TableHelper.deleteRows(allListDS.Tables["AllList"]);
        }
        /// <summary>
        /// Looks only at rows with R = 0. A missing row (null) and a NULL AllParentId both end up
        /// as String.Empty, because DBNull converts to an empty string.
        /// </summary>
        private string getParentById(string allmastID)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT Allmast.AllParentId FROM Allmast " + Settings.dbNoLockString + " "
                                + " where Allmast.R=0 AND Allmast.AllMastId='" + escapeSql(allmastID) + "'";
            object rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }

            if (rtnValue != null)
            {
                return rtnValue.ToString();
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Looks up the vatHead column of Tradeconfig for a bill type and tax rate. The rate is
        /// written into the SQL as the double's string form. It returns null when no row matches.
        /// </summary>
        public string getVatHeadId(double taxRate, string billType)
        {
            DataBase db = new DataBase();

            string strSql = " SELECT Tradeconfig.vatHead  FROM "
                + "Tradeconfig " + Settings.dbNoLockString + " WHERE "
                + "Tradeconfig.R = 0 AND Tradeconfig.T = 0 " + " "
                + "AND Tradeconfig.AllMastId = '" + escapeSql(billType) + "' AND "
                + "Tradeconfig.TaxRate = " + taxRate + "";

            string rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = (String)db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return rtnValue;
        }

        //Method to return the TradeHeadType from Table
        //BillTypeSet via Allmast
        public string getTradeHeadTypeByBilltype(string allMastId)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT BillTypeSet.TradeHeadTypeId" +
                            " FROM BillTypeSet " + Settings.dbNoLockString + " " +
                            " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0)" +
                            " AND BillTypeSet.AllMastId = '" + escapeSql(allMastId) + "'";

            object rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }

            if (rtnValue != null)
            {
                return rtnValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Returns the AcmastId of the bill type's BillTypeSet row, or String.Empty when there is
        /// no such row or the value is NULL.
        /// </summary>
        public string getAcmastIdByBilltype(string allmastId)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT BillTypeSet.AcmastId" +
                            " FROM BillTypeSet " + Settings.dbNoLockString + " " +
                            " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0)" +
                            " AND  BillTypeSet.AllMastId = '" + escapeSql(allmastId) + "'";

            object rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }

            if (rtnValue != null)
            {
                return rtnValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        //Method to get the table "BILLTYPESET" Account master Id Column
        public DataSet getPartyAccountByBilltype(string allmastId)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT AcmastId, AcSubId, AcHeadId,IsFixedParty" +
                   " FROM BillTypeSet " + Settings.dbNoLockString + " " +
                   " WHERE BillTypeSet.T = 0 AND BillTypeSet.R = 0 " +
                   "AND BillTypeSet.AllMastId = '" + escapeSql(allmastId) + "'";

            DataSet rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return rtnValue;



        }


        /// <summary>
        /// Uses only the first matching Tradeconfig row. When the DataSet is null or has no rows,
        /// all three ids are set to String.Empty, so callers never get null fields. NULL ids in a
        /// found row also become empty strings.
        /// </summary>
        public  BillItem getTradeConfigItAcmastId(string billType, double taxRate)
        {
            DataBase db = new DataBase();

            BillItem billItem= new BillItem ();
        
            string strSql = " SELECT Tradeconfig.TradeHeadId,Tradeconfig.TradeSubId,Tradeconfig.VatHeadId  FROM "
                + "Tradeconfig " + Settings.dbNoLockString + " WHERE "
                + "Tradeconfig.R = 0 AND Tradeconfig.T = 0 " + " "
                + "AND Tradeconfig.AllMastId = '" + escapeSql(billType) + "' AND "
                + "Tradeconfig.TaxRate = " + taxRate + "";

            DataSet rtnDataSet;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataSet = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            if (rtnDataSet != null && rtnDataSet.Tables[0].Rows.Count > 0)
            {
                billItem.acmastID = rtnDataSet.Tables[0].Rows[0]["TradeHeadId"].ToString();
                billItem.acsubID = rtnDataSet.Tables[0].Rows[0]["TradeSubId"] == DBNull.Value ? String.Empty : (string)rtnDataSet.Tables[0].Rows[0]["TradeSubId"].ToString();
                billItem.vatAcmastID = rtnDataSet.Tables[0].Rows[0]["VatHeadId"].ToString();
            }
            else
            {
                billItem.acmastID = String.Empty;
                billItem.acsubID =  String.Empty;
                billItem.vatAcmastID = String.Empty;               
            }
            return billItem;
        }


        /// <summary>
        /// Terms come back in slno order, so callers can apply them in that sequence.
        /// </summary>
        public DataSet getTermConfigByAllmastId(string allmastID)
        {
            DataBase db = new DataBase();
            DataSet rtnDataSet;
            string strSql = " SELECT " +
             "TermMast.Percentage, " +
             "TermMast.Amount, " +
             "TermMast.TermTypeId, " +
             " TermMast.AcMastId, " 
             + "TermMast.AcheadId,"
             + "TermMast.AcSubId, " +
             "TermMast.VatClassId ," +
            "TermMast.RoundoffType " +
            " FROM TermMast " + Settings.dbNoLockString + " " +
             " WHERE (R = 0) AND (T = 0) "
             +" AND allmastId = '" + escapeSql(allmastID) + "' ORDER BY slno ";


            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataSet = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataSet;
        }
        /// <summary>
        /// The inner join drops any term whose AcSubId has no active AcMast row.
        /// </summary>
        public DataSet getSubNoValuelistAllMastId(string allmastID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT TermMast.AcSubId,TermMast.AcheadId," 
                          + "AcMast.Account,AcMast.Name"
                          + " FROM TermMast"
                          + " " + Settings.dbNoLockString + " "
                          + " INNER JOIN  AcMast " + Settings.dbNoLockString + " "
                          + " ON TermMast.AcSubId = AcMast.AcMastId" 
                          + "  WHERE TermMast.R = 0"
                          + " AND TermMast.T = 0 AND AcMast.R = 0 AND AcMast.T = 0"
                          + " AND  TermMast.allmastId = '" + escapeSql(allmastID) + "'";
            DataSet rtnDataSet;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataSet = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataSet;
        }

        /// <summary>
        /// The aliases AcSubId and AcHeadId give this result the same column names as
        /// getSubNoValuelistAllMastId, so both results can be handled by the same code.
        /// </summary>
        public DataSet getTradeConfigSubNoListByAllMastId(string allmastID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT Tradeconfig.TradeSubId AS AcSubId," 
                          + "Tradeconfig.TradeHeadId AS AcHeadId, AcMast.Account," 
                          + "AcMast.Name " 
                          + " FROM Tradeconfig"
                          + " " + Settings.dbNoLockString + " "
                          + " INNER JOIN AcMast " + Settings.dbNoLockString + " "
                          + " ON Tradeconfig.TradeSubId = AcMast.AcMastId" 
                          + "  WHERE Tradeconfig.AllMastId ='" + escapeSql(allmastID) + "' "
                          + "AND (Tradeconfig.R = 0) AND (Tradeconfig.T = 0) "
                          + "AND (AcMast.R = 0) AND (AcMast.T = 0)";

            DataSet rtnDataSet;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataSet = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataSet;
        }




        /// <summary>
        ///Method to retrun RounfOfType 
        /// </summary>
        /// <param name="allmastID"></param>
        /// <returns></returns>
        public decimal getRoundOfftype(string allmastID)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT BillTypeSet.RoundOfftype " +
                            " FROM BillTypeSet " + Settings.dbNoLockString + " " +
                            " WHERE BillTypeSet.R = 0 AND BillTypeSet.T = 0 AND BillTypeSet.AllMastId = '" + escapeSql(allmastID) + "'";
            object rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }

            if (rtnValue != null)
            {
                return decimal.Parse(rtnValue.ToString());
            }
            else
            {
                return decimal.Zero;
            }


        }


        /// <summary>
        /// Method to retrun the DataTable BILLTYPESET
        /// </summary>
        /// <param name="allmastID"></param>
        /// <returns></returns>
        public DataSet getBillFeaturesByID(string allmastID)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT BillTypeSet.*, AllMast.SecId " +
                           " FROM BillTypeSet " + Settings.dbNoLockString + " " +
                           " INNER JOIN Allmast " + Settings.dbNoLockString + " " +
                               " ON BillTypeSet.AllMastId = AllMast.AllMastId AND Allmast.T = 0 AND Allmast.R = 0 " +
                            " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0)" +
                            " AND BillTypeSet.AllMastId = '" + escapeSql(allmastID) + "'";
            DataSet rtnDataSet;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataSet = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return rtnDataSet;

        }
        /// <summary>
        /// Method to return LineNar column from the table BILLTYPESET
        /// </summary>
        /// <param name="allmastID"></param>
        /// <returns></returns>
        public int getLineNarYN(string allmastID)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT  BillTypeSet.IsLineNar" +
                            " FROM BillTypeSet " + Settings.dbNoLockString + " " +
                          " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0)" +
                           " AND BillTypeSet.AllMastId = '" + escapeSql(allmastID) + "'";
            object rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }

            if (rtnValue != null)
            {
                return int.Parse(rtnValue.ToString());
            }
            else
            {
                return 0;
            }
        }

        public DataSet getPriceIdList(string allmastID)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT BillTypeSet.PricelistId,GwnPriceLstId" +
                            " FROM BillTypeSet " + Settings.dbNoLockString + " " +
                           " WHERE (BillTypeSet.T = 0) AND (BillTypeSet.R = 0)" +
                           " AND BillTypeSet.AllMastId = '" + escapeSql(allmastID) + "'";

            DataSet rtnDataSet;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataSet = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataSet;
        }

        /// <summary>
        /// Method to return EntityId from the table AllMast
        /// </summary>
        /// <param name="allmastID"></param>
        /// <returns></returns>
        public DataSet getentityproperty(string allmastID)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT AllMast.AllParentId,AllMast.AllActId, AllMast.AllSuperId, AllMast.EntityId, AllMast.NoMastId,Allmast.Type,Allmast.mid " +
                            " FROM AllMast " + Settings.dbNoLockString + " " +
                           " WHERE (R = 0)  AND AllMast.AllMastId='" + escapeSql(allmastID) + "'";

            DataSet rtnDataSet;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataSet = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataSet;           
        }

        /// <summary>
        /// Method to return the Billmeta table
        /// </summary>
        /// <param name="allmastID"></param>
        /// <returns></returns>
        public DataSet getFieldConfigartion(string allmastID)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT FieldName" +
                            " FROM Billmeta " + Settings.dbNoLockString + " " +
                            " WHERE (R = 0) AND (T = 0) AND "
                            + " AllmastId = '" + escapeSql(allmastID) + "'";

            DataSet rtnDataSet;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataSet = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataSet;
        }
        /// <summary>
        /// Method to return the TradeId from the Table BillTypeSet 
        /// </summary>
        /// <param name="allmastID"></param>
        /// <returns></returns>
        public string getBillTypeAcmastId(string allmastID)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT TradeId" +
                            " FROM BillTypeSet " + Settings.dbNoLockString + " " +
                            " WHERE (R = 0) AND (T = 0) " +
                            " AND AllmastId ='" + escapeSql(allmastID) + "'";
            
            object rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            if (rtnValue != null)
            {
                return rtnValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns 0 when no row matches; otherwise it returns the parsed OverRide value.
        /// </summary>
        public int getOverride(string allmastID)
        {
            DataBase db = new DataBase();
            string strSql = "Select OverRide FROM BillTypeSet " + Settings.dbNoLockString + " WHERE (R = 0) AND (T = 0) " +
                             " AND AllmastId ='" + escapeSql(allmastID) + "'";
            
            object rtnValue;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            if (rtnValue != null)
            {
                return int.Parse(rtnValue.ToString());
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Filters on R = 0 only; rows are not filtered on T here.
        /// </summary>
        public DataSet getById(string allmastID)
        {
            DataBase db = new DataBase();
          
            string strSql = "SELECT billtypeset.* FROM billtypeset "
             + Settings.dbNoLockString + " " 
             +" WHERE R = 0 and allmastid = '" + escapeSql(allmastID) + "'";

            DataSet rtnDataset;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataset = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataset;

        }

        /// <summary>
        /// Matches on BillTypeSetId rather than AllMastId. It sets LayoutType to 1, stamps Edt with
        /// the server's getdate(), and stores the layout name in RepName.
        /// </summary>
        public void updateLocalDevLayout(string strBillSetId, string strLayoutName)
        {
            DataBase db = new DataBase();

            string strSql=" UPDATE BillTypeSet set LayoutType=1, Edt=getdate(), RepName='"
                           +  escapeSql(strLayoutName) + "' WHERE R=0 and T=0 and BillTypeSetId = '" + escapeSql(strBillSetId) + "'" ;

            using(IDbConnection cn = db.GetConnection() )
            {
              db.ExecuteNonQuery(cn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Loads two sets of report-layout columns (with and without the 1 suffix) into the
        /// caller's DataSet, under the table name passed in as tblName.
        /// </summary>
        public void fillDSByID(string allmastID, DataSet FillableDS, string tblName)
        {
            DataBase db = new DataBase();
            string strSql = "SELECT Repname,reptitle " +
            ",reportWidth,ReportHight,LMargin,RMargin, TMargin,BMargin" +
              ",Repname1,reptitle1 " +
            ",reportWidth1,ReportHight1,LMargin1,RMargin1, TMargin1,BMargin1" +
              ",OverRide,isPrg" +
              ",MethodName " +
            "  from billtypeset "
            + Settings.dbNoLockString + " "
               + "  where  r=0 and allmastid = '" + escapeSql(allmastID) + "'";
            
               using (IDbConnection cn = db.GetConnection())
               {
                   db.FillDataset(cn, CommandType.Text, strSql, FillableDS, new string[] { tblName });
               }
        }

        /// <summary>
        /// A missing row and a NULL Pfix both give String.Empty.
        /// </summary>
        public string getVcPfix(string allmastId)
        {
            string strSql = "SELECT Pfix FROM AllMast " + Settings.dbNoLockString + " "
                            +" WHERE R = 0 AND Allmastid ='" + escapeSql(allmastId) + "'";
            object rtnvalue;
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                rtnvalue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }

            if (rtnvalue != null && rtnvalue != DBNull.Value)
            {
                return rtnvalue.ToString();
            }
            else
            {
                return String.Empty;
            }
        }
        
        /// <summary>
        /// Retrieve fields from BillTypeSet, depending on allmast.AllMastId.
        /// </summary>
        /// <param name="allmastID"></param>
        /// <returns></returns>
        public DataSet getBillSetProperties(string allmastID)
        {
            DataBase db = new DataBase();

            string strSql = "SELECT BillTypeSet.*,Allmast.SecId " +
                            "FROM BillTypeSet " + Settings.dbNoLockString + " " +
                            "INNER JOIN Allmast ON BillTypeSet.ALLMASTID = ALLMAST.ALlmastid " +
                            "WHERE Allmast.R = 0 AND Allmast.T = 0 AND BillTypeSet.R = 0 AND BillTypeSet.T = 0 " +
                            " AND BillTypeSet.AllMastId ='"
                            + escapeSql(allmastID) + "'";
            DataSet rtnDataset;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataset = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataset;
        }

        /// <summary>
        /// No R or T filter is applied. A missing row or a NULL value counts as 0, and only a
        /// stored value of exactly 1 returns true.
        /// </summary>
        public bool isLockAfterPrint(string allmastID)
        {
            string strSql = "SELECT LockAfterPrint FROM BillTypeSet "
                            + Settings.dbNoLockString + " " +
                            "WHERE AllmastID = '" + escapeSql(allmastID) + "'";
            int lap;
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                object rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
                // The scalar is unboxed directly as int, so the column must come back as an int
                // value.
                lap = (rtnValue == null || rtnValue == DBNull.Value) ? 0 : (int)rtnValue;
            }
           
            if (lap == 1)
            {
                return true;
            }
            else 
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the total number of records in BillTypeSet
        /// </summary>
        /// <returns></returns>
        public int getTotBillTypeSetRecs()
        {
            string strSql = "SELECT COUNT(*) AS TotRec " +
                            "FROM BillTypeSet " + Settings.dbNoLockString;

            DataBase db = new DataBase();
            int totRec;
            using (IDbConnection cn = db.GetConnection())
            {
                totRec = (int)db.ExecuteScalar(cn, CommandType.Text, strSql);
            }
            return totRec;
        }

        /// <summary>
        /// A missing row, a NULL value or an empty string all give 0; any other value is parsed as
        /// an int.
        /// </summary>
        public int getLicenceValidationRequired(string strAllmastId)
        {
            string strSql = "SELECT IsValidLicenece FROM BillTypeSet " + Settings.dbNoLockString + "  " 
                             +" where r = 0 and t = 0 and AllmastID = '" + escapeSql(strAllmastId) + "'";
            
            DataBase db = new DataBase();
            
            object retValue;

            using (IDbConnection cn = db.GetConnection())
            {
               retValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }

            if (retValue != null && retValue != DBNull.Value && retValue.ToString() != string.Empty)
            {
                return int.Parse(retValue.ToString());
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Joins AllMast to BillTypeSet without R or T filters, so rows marked in those columns are
        /// returned too.
        /// </summary>
        public DataSet getMTTypeProperty(string allmastID)
        {
            string strSql = "select allmast.allmastid,allmast.name, allmast.allparentid,billtypeset.acmastid, "
                        +"billtypeset.amount,billtypeset.tradeid, billtypeset.totradeid,billtypeset.roundheadid," 
                        +"billtypeset.Cons2BillTypeId "
                        +" from allmast "
                        +" inner join billtypeset on allmast.allmastid = billtypeset.allmastid "
                        +" WHERE Allmast.AllmastId ='" + escapeSql(allmastID) + "'";

            DataSet rtnDataset;
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataset = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataset;
        }

        /// <summary>
        /// Reads VoucherBillType rather than BillTypeSet. ISNULL turns a NULL SAVETYPE into 0, and
        /// the null check below turns a missing row into 0.
        /// </summary>
        public int getSaveType(string allmastID)
        {
            string strSql = " SELECT ISNULL(SAVETYPE,0) AS SAVETYPE FROM VoucherBillType "
                          + " WHERE VoucherBillTypeId ='" + escapeSql(allmastID) + "'";
            
            object rtnValue=0;
            
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                rtnValue = db.ExecuteScalar(cn, CommandType.Text, strSql);
            }

            return rtnValue == null ? 0 : int.Parse(rtnValue.ToString());
            
        }
    }
}
