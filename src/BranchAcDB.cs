/*
 * Saves sub-account records and lists branch sub-accounts, banks and bank branches. post works
 * inside one ReadCommitted transaction: for a new account it takes the next account number,
 * derives AcmastId from that number and the parent id, then checks that the number is not a
 * duplicate. After that it links the AcExtra row to the account and writes the Acmast data. The
 * list methods put caller-supplied SQL predicates directly into their WHERE clauses and open a
 * fresh connection per call.
 */
using System;
using System.Data.SqlClient;
using System.Data;

using Common;
using Common.Model;
using DataAccess;

namespace DataAccess
{
    public class BranchAcDB
    {
        /// <summary>
        /// Expects one row in each of the Acmast and AcExtra tables. It returns true on commit; a
        /// duplicate number throws "DUPLICATE NUMBER".
        /// </summary>
        public bool post(SubAccountDS subAccountDS, EntryEnum entry)
        {
            DataBase db = new DataBase();
            IDbTransaction tran = null;
            try
            {
                AccountDB accountDb = new AccountDB();
                NomastDB numberDB = new NomastDB();
                DataRow acmastRow = subAccountDS.Tables["Acmast"].Rows[0];

                using (IDbConnection cn = db.GetConnection())
                {
                    tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);

                    if (entry == EntryEnum.Add)
                    {
                        // The number is created within the transaction, so it is only kept if the
                        // whole save commits.
                        Number nextAccountNumber = numberDB.createNewAccountNumber(acmastRow, tran, db);
                        acmastRow["AcmastId"] = numberDB.getIdForSubAccount(nextAccountNumber, subAccountDS.Tables["Acmast"].Rows[0]["AcParentId"].ToString());
                    }

                    // The duplicate check runs after a new AcmastId is assigned, so it sees the
                    // final id for new accounts.
                    if (numberDB.validateDuplicateAccountNumber(acmastRow, entry, tran, db) == false)
                    {
                        throw new Exception("DUPLICATE NUMBER");
                    }

                    Utility.FillLink(subAccountDS, "Acmast", "AcmastId", db.GetEntrydt());
                    // AcExtra must point at the account's id, which for new accounts is known only
                    // after the step above.
                    subAccountDS.Tables["AcExtra"].Rows[0]["AcSubBaseId"] = acmastRow["AcmastId"];

                    // Preparation, tracking, the dataset update and UpdateDataForHO all run inside
                    // the same transaction, in that order, before Commit.
                    db.prepareDsForUpdation(subAccountDS, "Acmast", entry);
                    db.TrackUpdate(subAccountDS, entry, tran, "Acmast", "AcMastId");
                    db.UpdateDataset(subAccountDS, entry, tran, "AcMast", "AcMastId");
                    db.UpdateDataForHO(subAccountDS, entry, tran, "AcMast", "AcMastId");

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
                // released.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }

        public void fillByID(SubAccountDS subAccountDS, String acMastID)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.FillDatasetByID(subAccountDS, cn, "AcMastId", acMastID);
            }
        }

        /// <summary>
        /// Returns only AcSub rows whose AcActId is '#BRDIV'. filterConditions is appended after
        /// AND, so it must be a complete SQL predicate, for example "1=1" when no filter is wanted.
        /// </summary>
        public DataSet getBranchSubAcList(string filterConditions)
        {
            string strSql = "SELECT AcMastId, Account, AcParentId, Vcno, Name "
                            + " FROM AcSub"
                            + " " + Settings.dbNoLockString + " WHERE "
                            + "AcActId = '#BRDIV'"
                            + " AND " + filterConditions
                            + " ORDER BY PFIX,VCNO,SFIX";

            DataBase db = new DataBase();
            DataSet rtnDataset;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataset = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataset;
        }

       
        /// <summary>
        /// filterCondition forms the whole WHERE clause, so an empty string would leave "WHERE
        /// ORDER BY" and fail. HomeLocId is returned under the name BranchLocId.
        /// </summary>
        public DataSet getBranchSubAccounts(string filterCondition)
        {
            string strSql = "SELECT AcMastId,LocId,AcParentId,HomeLocId As BranchLocId "
                            + " FROM AcSub"
                            + " " + Settings.dbNoLockString + " WHERE "
                            + filterCondition
                            + " ORDER BY Pfix,Vcno,Sfix";

            DataBase db = new DataBase();
            DataSet rtnDataset;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataset = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return rtnDataset;
        }

        /// <summary>
        /// Returns banks whose R and T are 0, sorted by OrgName.
        /// </summary>
        public DataSet getBankList()
        {
            DataBase db = new DataBase();

            string strSql = "SELECT OrgMastId,OrgName,OrgCode "
                            + " FROM OrgMast "
                            + Settings.dbNoLockString + " WHERE "
                            + "(R = 0) "
                            +"  and (t =0 ) order by Orgname";
            DataSet rtnDataset;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataset = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }

            return rtnDataset;
        }

        /// <summary>
        /// filterCondiString is appended after AND to the R and T checks and must be a complete SQL
        /// predicate; results are sorted by branch name.
        /// </summary>
        public DataSet getBankBranchListByCondi(string filterCondiString)
        {
            string strSql = "SELECT OrgBrMastId,BrName,BrCode"
                            + " FROM OrgbrMast "
                            + Settings.dbNoLockString + " WHERE "
                            + "OrgbrMast.R=0 "
                            + "AND OrgbrMast.T=0 "
                            + " AND " + filterCondiString
                            + " ORDER BY BrName";
            DataBase db = new DataBase();
            DataSet rtnDataset;
            using (IDbConnection cn = db.GetConnection())
            {
                rtnDataset = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            return rtnDataset;
        }
    }
}
