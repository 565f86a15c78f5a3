/*
 * Reads and writes the opening balances of sub-accounts. getAcSubOpBalList joins each AcSub row to
 * its AcOp opening row and to any DepoSitView figures, using a filter and sort order that the
 * caller supplies as SQL. updateOpBal takes a DataSet shaped like that list and walks its first
 * table. It splits each row's signed OpAmt into credit and debit columns according to the row's
 * AcSuperId. It then writes each row back to AcOp, and for share capital also to AcExtra, all
 * inside one ReadCommitted transaction that commits only after the last row is written.
 */
namespace DataAccess
{
    using Common;
    using System;
    using System.Data;

    /// <summary>
    /// Summary description for SubAccountOPBalDB.
    /// </summary>
    public class SubAccountOPBalDB
    {
        public SubAccountOPBalDB()
        {

        }

        /// <summary>
        /// Returns true only when every row has been written and the transaction committed. Any
        /// exception is rethrown, and the transaction is then disposed in the finally block without
        /// Commit having been reached.
        /// </summary>
        public bool updateOpBal(DataSet tempOpBalDs)
        {
            DataBase db = new DataBase();
            IDbTransaction dbTran = null;
            string strCmd = string.Empty;
            try
            {
                using (System.Data.IDbConnection dbCon = db.GetConnection())
                {
                    dbTran = dbCon.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
                    // The EDT value for every row comes from db.GetEntrydt. It is formatted once
                    // before the loop, so all rows updated in one call carry the same stamp.
                    System.DateTime entryDt = db.GetEntrydt();
                    string strEntryDt = Utility.CleanDateTime(entryDt.ToString());
                    decimal decOpAmt;


                    foreach (System.Data.DataRow dr in tempOpBalDs.Tables[0].Rows)
                    {
                        // OpAmt must hold numeric text. A DBNull value converts to an empty
                        // string, decimal.Parse throws on it, and the whole update stops before
                        // Commit.
                        decOpAmt = decimal.Parse(dr["OpAmt"].ToString());
                        dr.BeginEdit();

                        // For share capital and deposit liabilities, a positive OpAmt is a credit.
                        // For the three investment heads, a positive OpAmt is a debit. For
                        // example, OpAmt -250 on a deposit-liability row gives OpCr 0 and OpDr
                        // 250, while the same amount on an investment row gives OpDr 0 and OpCr
                        // 250. An OpAmt of 0 takes the else branch, so both columns become 0.
                        switch (dr["AcSuperId"].ToString())
                        {
                            case "#ACMASSHARECAPITAL":
                            case "#ACMASDEPOSITLIABILITIES":
                                if (decOpAmt > 0)  //Cr
                                {
                                    dr["OpCr"] = dr["OpAmt"];
                                    dr["OpDr"] = 0;
                                }
                                else
                                {
                                    dr["OpCr"] = 0;
                                    dr["OpDr"] = System.Math.Abs(decOpAmt);
                                }
                                break;
                            case "#ACMASINVINSHARES":
                            case "#ACMASINVESTMENTS":
                            case "#ACMASINVINDEPOSITS":
                                if (decOpAmt > 0)  //Dr
                                {
                                    dr["OpDr"] = dr["OpAmt"];
                                    dr["OpCr"] = 0;
                                }
                                else
                                {
                                    dr["OpDr"] = 0;
                                    dr["OpCr"] = System.Math.Abs(decOpAmt);
                                }
                                break;
                            // Every other head works in the opposite direction: OpDr and OpCr are
                            // kept as entered, and OpAmt becomes the absolute net of the two. For
                            // example, OpDr 100 and OpCr 400 give OpAmt 300, so the direction
                            // survives only in the Dr and Cr columns.
                            default:
                                decOpAmt = decimal.Parse(dr["OpDr"].ToString()) - decimal.Parse(dr["OpCr"].ToString());
                                dr["OpAmt"] = System.Math.Abs(decOpAmt);
                                break;
                        }
                        // EndEdit comes before the SQL is built so that the row values just set
                        // are the ones read into the statement.
                        dr.EndEdit();
                        strCmd = "Update AcOP Set OpAmt = " + dr["OpAmt"] + ", OpCr =" + dr["OpCr"] + ", OpDr =" + dr["OpDr"] + ", OpInt=" + dr["OpInt"] + ""
                            + ", OpProduct =" + dr["OpProduct"] + ", OpActualInt =" + dr["OpActualInt"] + ", OpPaidInt =" + dr["OpPaidInt"] + ", OpIntDiff =" + dr["OpIntDiff"] + ", DivDue =" + dr["DivDue"] + ""
                            + ", OpPInt = " + dr["OpPint"] + ", EDT ='" + strEntryDt + "'";
                        // A null or DBNull date is left out of the SET list, so the date already
                        // stored in that column stays as it is.
                        if (dr["OpIntDt"] != null && dr["OpIntDt"] != System.DBNull.Value)
                        {
                            strCmd = strCmd + ",OpIntDt = '" + Utility.CleanDate(dr["OpIntDt"].ToString()) + "'";
                        }
                        if (dr["LastTranDt"] != null && dr["LastTranDt"] != System.DBNull.Value)
                        {
                            strCmd = strCmd + ",LastTranDt = '" + Utility.CleanDate(dr["LastTranDt"].ToString()) + "'";
                        }
                        // Only the AcOp row with R = 0 and T = 0 for this account is updated.
                        // Single quotes in the account id are doubled.
                        strCmd = strCmd + " WHERE R = 0 AND T = 0 AND AcmastId ='" + dr["AcmastId"].ToString().Replace("'", "''") + "'";
                        db.ExecuteNonQuery(dbTran, CommandType.Text, strCmd);

                        // A share capital row also copies BMRNo and, when present, BMRDT into the
                        // AcExtra row of the same account. This happens within the same
                        // transaction, so both tables commit or fail together.
                        if (dr["AcSuperId"].ToString() == "#ACMASSHARECAPITAL")
                        {
                            string updateStatement = "Update AcExtra Set  BMRNO ='" + dr["BMRNo"].ToString().Replace("'", "''") + "' , EDT ='" + strEntryDt + "'";
                            if (dr["BMRDT"] != null && dr["BMRDT"] != System.DBNull.Value)
                            {
                                updateStatement = updateStatement + ",BMRDT = '" + Utility.CleanDate(dr["BMRDT"].ToString()) + "'";
                            }
                            updateStatement = updateStatement + " WHERE R = 0 AND T = 0 AND AcmastId ='" + dr["AcmastId"].ToString().Replace("'", "''") + "'";
                            db.ExecuteNonQuery(dbTran, CommandType.Text, updateStatement);
                        }


                    }
                    dbTran.Commit();
                }
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (dbTran != null)
                    dbTran.Dispose();
            }
        }

        /// <summary>
        /// condiString and orderString are inserted as raw SQL after WHERE and ORDER BY, so both
        /// must be non-empty, valid fragments. The inner join leaves out accounts that have no AcOp
        /// row with R = 0. The left join keeps accounts that have no DepoSitView row; for them
        /// IntToPr and DpAmt are null.
        /// </summary>
        public DataSet getAcSubOpBalList(string condiString, string orderString)
        {
            string strCmd = "SELECT AcSub.AcMastId, AcSub.Account, AcSub.Name,  AcSub.AcOpenDt,AcOp.OpAmt, AcOp.OpCr, AcOp.OpDr, AcOp.OpInt, AcOp.OpProduct, AcOp.OpIntDt,AcOp.OpTDS,AcOp.OpTDSInt, AcOp.OpActualInt, AcOp.OpPaidInt, AcOp.OpIntDiff, AcOp.BookBeginDT, AcOp.DivDue,  AcOp.LastTranDt, Acop.OpPInt,Acop.OpDmd,AcOp.AcOpId,AcSub.AcParentId,AcSub.AcSuperID,AcSub.AcActID,  DepoSitView.IntToPr, DepoSitView.DpAmt ,AcSub.BmrNo,AcSub.BmrDt  FROM AcSub " + Settings.dbNoLockString + " INNER JOIN AcOp " + Settings.dbNoLockString + " ON AcSub.AcMastId = AcOp.AcMastId AND AcOp.R = 0" +
                " LEFT OUTER JOIN  DepoSitView ON AcSub.AcmastId = DepoSitView.AcmastID" +
                "  WHERE " + condiString +
                " ORDER BY " + orderString;

            DataSet tDs;
            DataBase db = new DataBase();
            using (System.Data.IDbConnection dbCon = db.GetConnection())
            {
                tDs = db.ExecuteDataset(dbCon, CommandType.Text, strCmd);
            }
            return tDs;
        }
    }
}
