/*
 * Saves and reads provision transactions. These are stored in ProvTrMast, or in BillMast when
 * VcTypeId is "#403". Both save methods read VcTypeId from the first ProvTrMast row to choose the
 * table and key column. They then prepare the dataset, have NomastDB assign a transaction number,
 * and write the rows and the HO data inside one ReadCommitted transaction. Each read method builds
 * SQL text on a fresh DataBase helper: ids have their single quotes doubled, while condition
 * strings are appended as given and must be complete predicates. getByCondi switches between a
 * ProvTrMast query and a BillMast query depending on the entity id.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using Common;

namespace DataAccess
{
    /// <summary>
    /// This class handles all the database related functions of ProvTran. It contains the code for CRUD operations and 
    /// fetching the data of provision transactions from the database.
    /// </summary>
    public class ProvTranDB
    {
        #region post

        /// <summary>
        /// Saves the changes of ProvTran   
        /// </summary>
        /// <param name="provTrDS">A dataset containg data of ProvTran changed to be saved</param> 
        /// <param name="entry">To determine whether to update or delete</param>
        /// <returns>true when the changes are saved</returns>
        /// <exception cref="DALException">Exceptions occurs during updation </exception>
        public bool post(ProvTrDS provTrDS, EntryEnum entry)
        {
            // This is the default target table and key. The VcTypeId check below may switch both
            // to BillMast.
            string tableName = "ProvTrMast";
            string KeyFld = "ProvTrMastId";

            // Read before the try block, so an empty ProvTrMast table or a missing column throws
            // an exception that is not wrapped in DALException.
            string vcTypeId = provTrDS.Tables["ProvTrMast"].Rows[0]["VcTypeId"].ToString();

            // Only the exact string "#403" redirects the save to BillMast and BillMastId. Any
            // other value, including the empty text a DBNull gives, keeps ProvTrMast.
            if (vcTypeId == "#403")
            {
                tableName = "BillMast";
                KeyFld = "BillMastId";
            }

            try
            {
                DataBase dataBase = new DataBase();

                // NomastDB supplies the numbering and the duplicate check used inside the
                // transaction.
                NomastDB nomastDb = new NomastDB();

                // Here preparation runs before the connection opens, against the chosen table.
                dataBase.prepareDsForUpdation(provTrDS, tableName, entry);

                IDbTransaction transaction = null;

                using (IDbConnection connection = dataBase.GetConnection())
                {
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    // Tracking runs in the same transaction, before numbering and before the
                    // duplicate check.
                    dataBase.TrackUpdate(provTrDS, entry, transaction, tableName, KeyFld);

                    // This is the master row of the chosen table. In the "#403" case the dataset
                    // must therefore contain a BillMast table with at least one row.
                    DataRow drProvTrMast = provTrDS.Tables[tableName].Rows[0];

                    // Only Add requests a new number here; other entry modes skip numbering.
                    if (entry == EntryEnum.Add)
                    {
                        // The number is generated from the row's BillNO and Dt fields using the
                        // open transaction.
                        nomastDb.createNewTransactionNumber(drProvTrMast, "BillNO","Dt", transaction, dataBase);
                    }

                    // The row's BillNo is checked against the table within the transaction. A
                    // false result stops the save before UpdateDataset writes anything.
                    if (!nomastDb.validateDuplicateTransactionManualNumber(drProvTrMast,
                                                    provTrDS.Tables[tableName],
                                                    "BillNo", "Dt", transaction, dataBase))
                    {
                        // This plain exception is caught below and rethrown as DALException, so
                        // Commit is never reached.
                        throw new Exception("Duplicate Number");
                    };

                    // The master and detail rows are written, then the HO data, both keyed on the
                    // chosen key field.
                    dataBase.UpdateDataset(provTrDS, entry, transaction, tableName, KeyFld);

                    dataBase.UpdateDataForHO(provTrDS, entry, transaction, tableName, KeyFld);

                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the duplicate-number case, reaches the caller as a
                // DALException with the dataset attached.
                throw new DALException("Updataion failure", ex, provTrDS);
            }
        }

        /// <summary>
        /// Saves the changes of ProvTran based on the form Billing Entry Mode.
        /// </summary>
        /// <param name="provTrDS">A dataset containg data of ProvTran changed to be saved</param> 
        /// <param name="entry">To determine whether to update or delete</param>
        /// <param name="billTypeSecurity">The entry mode security of the bill type</param>
        /// <returns>true when the changes are saved</returns>
        /// <exception cref="DALException">Exceptions occurs during updation </exception>
        public bool postEntryMode(ProvTrDS provTrDS, EntryEnum entry, int billTypeSecurity)
        {
            // The table and key are chosen the same way as in post.
            string tableName = "ProvTrMast";
            string KeyFld = "ProvTrMastId";

            string vcTypeId = provTrDS.Tables["ProvTrMast"].Rows[0]["VcTypeId"].ToString();

            if (vcTypeId == "#403")
            {
                tableName = "BillMast";
                KeyFld = "BillMastId";
            }

            IDbTransaction transaction = null;
            try
            {
                // The entry-mode flags are set before preparation, so preparation sees them.
                Utility.fillEntryModeFlag(provTrDS, billTypeSecurity);

                DataBase dataBase = new DataBase();

                dataBase.prepareDsForUpdation(provTrDS, tableName, entry);

               

                using (IDbConnection connection = dataBase.GetConnection())
                {
                    transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted);

                    NomastDB nomastDb = new NomastDB();

                    // Unlike post, a number is requested for every entry mode, not only Add. No
                    // TrackUpdate or duplicate check runs, and the date field is passed as dt.
                    nomastDb.createNewTransactionNumber(provTrDS.Tables[tableName].Rows[0], "BillNO","dt", transaction, dataBase);

                    // This overload receives no table or key name, unlike the UpdateDataset call
                    // in post.
                    dataBase.UpdateDataset(provTrDS, entry, transaction);

                    dataBase.UpdateDataForHO(provTrDS, entry, transaction, tableName, KeyFld);

                    transaction.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new DALException("Updataion failure", ex, provTrDS);
            }
            finally
            {
                // Runs on every path. It is null only when the failure came before
                // BeginTransaction returned.
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }
        #endregion

        #region Fill

        /// <summary>
        /// Fill dataset with all columns from one row based on the ProvTrMast id passed as para
        /// </summary>
        /// <param name="provTrDS">the dataset to fill</param>
        /// <param name="ProvTrMastId">the value of the ProvTrMast id of the row</param>      
        public void fillByID(ProvTrDS provTrDS, string ProvTrMastId)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                // Loads the provision whose ProvTrMastId matches into the typed dataset.
                dataBase.FillDatasetByID(provTrDS, conn, "ProvTrMastId", ProvTrMastId);
            }
        }

        /// <summary>
        /// This overload filters on whichever column the caller names in strFactTableField, matched
        /// against the given id.
        /// </summary>
        public void fillByID(ProvTrDS provTrDS, string ProvTrMastId, string strFactTableField)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(provTrDS, conn, strFactTableField, ProvTrMastId);
            }
        }
        #endregion
        #region
        /// <summary>
        /// Method accepts a BillMast id and returns the voucher type of its provision
        /// </summary>        
        /// <returns> A dataset with the VcTypeId column</returns>      
        public DataSet getentityproperty(string displayId)
        {
            DataBase dataBase = new DataBase();
            // The value is matched against ProvTrMast.BillMastID. Only VcTypeId is returned, from
            // rows with R = 0.
            string strCmd = "SELECT ProvTrMast.VcTypeId from ProvTrMast " +
                "WHERE ProvTrMast.R = 0 and ProvTrMast.BillMastID='" + (displayId ?? string.Empty).Replace("'", "''") + "'";

            DataSet dsgroup;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsgroup = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }

            return dsgroup;

        }

        /// <summary>
        /// strEntityId "#401" lists ProvTrMast rows with R = 0 and T = 0, newest FromDt first. Any
        /// other value, null included, lists BillMast rows with R = 0 joined to their Narration,
        /// newest Dt first. dCondi is appended raw, so it must refer to columns of whichever query
        /// is chosen.
        /// </summary>
        public DataSet getByCondi(string dCondi, string strEntityId)
        {
            string strCmd;

            DataBase dataBase = new DataBase();

            if (strEntityId == "#401")
            {
                strCmd = "SELECT ProvTrMast.ProvTrMastId, ProvTrMast.FromDt," +
                              "ProvTrMast.ToDt " +
                              " FROM ProvTrMast " + Settings.dbNoLockString + " " +
                              " WHERE ProvTrMast.R = 0 AND ProvTrMast.T = 0 AND " + dCondi +
                              " ORDER BY ProvTrMast.FromDt DESC ";
            }
            else
            {
                strCmd = "SELECT BillMast.BillMastId, BillMast.Dt, Narration.Narration " +
                          " FROM BillMast " + Settings.dbNoLockString + " inner join Narration on BillMast.BillMastId = Narration.BillMastId " +
                          " WHERE BillMast.R = 0 AND " + dCondi +
                          " ORDER BY BillMast.Dt DESC ";
            }

           

            DataSet dsgroup;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsgroup = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }

            return dsgroup;
        }

        public DataSet getByCondi(string dCondi)
        {
            string strCmd;

            DataBase dataBase = new DataBase();

            
                // Returns every ProvTrDet column for detail rows with R = 0 whose master has R = 0
                // and T = 0. dCondi follows AND unescaped.
                strCmd =  "SELECT ProvTrDet.* FROM ProvTrDet " +
                  Settings.dbNoLockString +" inner join " +
                 " ProvTrMast on ProvTrMast.ProvTrMastId=ProvTrDet.ProvTrMastId " +
                  " WHERE ProvTrMast.R = 0 AND " +
                  " ProvTrMast.T = 0 AND ProvTrDet.R = 0 " +
                  " AND " + dCondi;
           

            DataSet dsgroup;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsgroup = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }

            return dsgroup;
        }


        public DataSet getProvisionMastList(string condi)
        {
            DataBase dataBase = new DataBase();

            // Lists masters with T = 0 and R = 0, including TNo. condi is appended raw after AND.
            string strCmd = "SELECT ProvTrMast.ProvTrMastId, ProvTrMast.FromDt, ProvTrMast.ToDt, ProvTrMast.TNo" +
                            " FROM ProvTrMast " +
                            " WHERE ProvTrMast.T = 0 and ProvTrMast.R = 0 and " + condi;

            DataSet dsgroup;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsgroup = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }

            return dsgroup;
        }

        /// <summary>
        /// Pairs each ProvTrDet row of one master twice with AcMast: once by its balance sheet
        /// sub-account and once by its income/expense sub-account. UNION ALL keeps both halves. In
        /// each half, AcMastId and AcHeadId both take the detail's master account id. Example: two
        /// detail rows yield up to four result rows. A half drops out when its sub-account has no
        /// AcMast row with R = 0.
        /// </summary>
        public DataSet getSubNoValuelistByProvTrMastId(string provTrMastID)
        {
            DataBase dataBase = new DataBase();

            // Escaped once and reused in both halves of the union.
            string safeProvTrMastID = (provTrMastID ?? string.Empty).Replace("'", "''");

            string strCmd = " SELECT " +
                              " AcMast.Account, AcMast.Name, ProvTrDet.BalsheetAcMastID as AcMastId," +
                              " ProvTrDet.BalsheetAcMastID as AcHeadId, " +
                              " ProvTrDet.BalsheetAcSubID as AcSubId " +
                              " FROM AcMast " +
                              " INNER JOIN ProvTrDet ON AcMast.AcMastId = ProvTrDet.BalsheetAcSubID" +
                              " WHERE Acmast.R = 0" +
                              " and (ProvTrDet.R = 0 ) " +
                              " and ProvTrDet.ProvTrMastId = '" + safeProvTrMastID + "' " +
                              " union all " +
                              " SELECT " +
                              " AcMast.Account, AcMast.Name, ProvTrDet.IncomeExpAcMastID as AcMastId," +
                              " ProvTrDet.IncomeExpAcMastID as AcHeadId, " +
                              " ProvTrDet.IncomeExpAcSubID as AcSubId " +
                              " FROM AcMast " +
                              " INNER JOIN ProvTrDet ON AcMast.AcMastId = ProvTrDet.IncomeExpAcSubID" +
                              " WHERE Acmast.R = 0" +
                              " and (ProvTrDet.R = 0 ) " +
                              " and ProvTrDet.ProvTrMastId = '" + safeProvTrMastID + "' ";

            DataSet dsgroup;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsgroup = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }

            return dsgroup;
        }

        public DataSet getProvisionPrintData(string strBillMastID, string orderString)
        {
            DataBase dataBase = new DataBase();

            // Builds print rows for one BillMast: each voucher line with R = 0 and T of 0, -1 or
            // -2, except AcmastID '#IS'. Each line carries its account and sub-account details and
            // the AcSubK name for Lang 'KN'. Lines with no AcSub or AcSubK row are kept through
            // the left joins. Inner joins to Account and Narration drop lines without a match, so
            // a bill with no Narration row returns nothing.
            string strCmd = " SELECT Billmast.BillmastId, Billmast.Dt, Billmast.Tm, Billmast.BillNo, Voucher.AcmastId," +
                            " Voucher.AcHeadId,Voucher.AcSubId, voucher.Dr, voucher.Cr, " +
                            " voucher.remark, voucher.CqLeafNo, AcSub.Account AS CtrlAccount, AcSub.Name, AcSub.AcPfix AS CtrlAcPfix, " +
                            " AcSub.AcParentName AS CtrlAcParentName, " +
                            " AcSub.Prelation,AcSub.Pname,AcSub.DoorNo,AcSub.Add1,AcSub.Add2, AcSub.Add3, AcSub.PinCode, AcSub.post ," +
                            " AcSub.EccNo,AcSub.ShortAc, AcSub.MemberNo, " +
                            " AcSub.MemHdPfix,AcSub.MemShortAc, AcSub.Partymastid, AcSub.PartyNo,AcSub.AcSuperId, Narration.Narration," +
                            "AcSubK.NameK, " +
                            " Account.Account,Account.Accountk,Account.Pfix, AcSub.Account AS CtrlAccount" +

                            " FROM Billmast " +
                            " INNER JOIN  voucher " + " WITH (NOLOCK) " + " ON Billmast.BillmastId = voucher.BillMastId " +
                            " LEFT OUTER JOIN  AcSub " + " WITH (NOLOCK) " + " ON voucher.AcSubId = AcSub.AcMastId " +
                            " INNER JOIN  Account " + " WITH (NOLOCK) " + " ON voucher.AcmastId = Account.AcMastId " +
                            " INNER JOIN  Narration " + " WITH (NOLOCK) " + " ON Billmast.billmastid = Narration.Billmastid " +
                            " LEFT OUTER JOIN  AcSubK " + " WITH (NOLOCK) " + " ON AcSub.AcmastId = AcSubK.AcmastId AND AcSubK.Lang ='KN' AND " +
                            " (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='KN') " +
                            " WHERE Voucher.R = 0 AND (VOUCHER.T = 0 OR VOUCHER.T = -1 OR VOUCHER.T = -2) " +
                            " AND Voucher.AcmastID NOT IN('#IS') AND" +
                            " Billmast.BillmastId ='" + (strBillMastID ?? string.Empty).Replace("'", "''") + "'";

            DataSet dspacationmast;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dspacationmast = dataBase.ExecuteDataset(conn, CommandType.Text, strCmd);
            }

            return dspacationmast;
        }
        #endregion
    }
}
