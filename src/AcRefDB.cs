/*
 * Reads account-reference ledger data from the database: references, their detail lines and
 * summary balances. It returns that data as DataSets, decimals or counts. Every public method
 * builds its SQL text by concatenation, opens a connection from a fresh DataBase inside a using
 * block, runs the SQL through ExecuteDataset, FillDataset or ExecuteScalar, and returns the
 * result. No state is kept between calls, so the methods can be called in any order. Single id
 * values are quoted through EscapeSqlValue, while strCondi, filterConditions and filterExpr are
 * pasted into WHERE clauses as ready-made SQL.
 */
using System;
using System.Collections.Generic;
using Common;
using System.Data;

namespace DataAccess
{
    /// <summary>
    /// Has no fields: each method makes its own DataBase and connection, so nothing carries over
    /// from one call to the next.
    /// </summary>
    public class AcRefDB
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal, e.g. AB'C
        /// becomes AB''C. A null is returned as null, and C# concatenation treats it as empty,
        /// which gives the literal ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Get acRefList with PendingAmt by acMastId and AcSubId
        /// </summary>
        /// <param name="acMastId"></param>
        /// <param name="acSubId"></param>
        /// <returns></returns>
        public DataSet getAcRefPendingListByParty(string acMastId, string acSubId)
        {
            DataBase db = new DataBase();
            // A null acSubId drops the sub-account test altogether. Any non-null value, even an
            // empty string, becomes an extra AND on AcRefSum.AcSubId, e.g. "7" gives " And
            // AcRefSum.AcSubId='7'".
            if (acSubId == null)
            {
                acSubId = string.Empty;
            }
            else
            {
                acSubId = " And AcRefSum.AcSubId='" + EscapeSqlValue(acSubId) + "'";
            }
            // The R and T tests sit in the ON clause of the LEFT JOIN, so they never remove
            // AcRefSum rows; a summary row whose AcRefMast row fails them still comes back with
            // RefNo and BillDt null. Bal<>0 keeps open references, and IS NOT NULL leaves out the
            // unlinked balances that getAcRefPendingOnAcListByParty returns.
            string strSql = " SELECT AcRefSum.AcRefMastId,AcRefMast.RefNo,AcRefMast.BillDt,AcRefSum.Bal " +
                                " FROM AcRefSum " + Settings.dbNoLockString + " LEFT JOIN AcRefMast " + Settings.dbNoLockString + "   ON AcRefSum.AcRefMastId=AcRefMast.AcRefMastId " +
                                " and AcRefMast.R=0 and AcRefMast.T=0 " +
                                " Where AcRefSum.AcMastId='" + EscapeSqlValue(acMastId) + "' " + acSubId + " " +
                                " And AcRefSum.Bal<>0 " +
                                " And AcRefSum.AcRefMastId IS NOT NULL";

            // The using block disposes the connection when the block exits, including on an
            // exception, after ExecuteDataset has produced the returned DataSet.
            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Get acRefList with balanced Amt by acMastId and AcSubId
        /// </summary>
        /// <param name="acMastId"></param>
        /// <param name="acSubId"></param>
        /// <returns></returns>
        public DataSet getAcRefBalancedListByParty(string acMastId, string acSubId)
        {
            DataBase db = new DataBase();
            // Same sub-account rule as getAcRefPendingListByParty: null means every sub-account of
            // the party.
            if (acSubId == null)
            {
                acSubId = string.Empty;
            }
            else
            {
                acSubId = " And AcRefSum.AcSubId='" + EscapeSqlValue(acSubId) + "'";
            }
            // Bal=0 picks fully settled summary rows. There is no AcRefMastId IS NOT NULL test
            // here, so a zero-balance row with no reference also appears, with null RefNo and
            // BillDt.
            string strSql = " SELECT AcRefSum.AcRefMastId,AcRefMast.RefNo,AcRefMast.BillDt,AcRefSum.Bal " +
                                " FROM AcRefSum " + Settings.dbNoLockString + " LEFT JOIN AcRefMast " + Settings.dbNoLockString + " ON AcRefSum.AcRefMastId=AcRefMast.AcRefMastId " +
                                " AND AcRefMast.R=0 and AcRefMast.T=0 " +
                                " Where AcRefSum.AcMastId='" + EscapeSqlValue(acMastId) + "' " + acSubId + " And AcRefSum.Bal=0";
            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }


        /// <summary>
        /// Fills two tables into one DataSet: AcRefParent holds one balance row per reference and
        /// AcRefChild holds the detail lines behind them. The same strCondi follows an AND in both
        /// queries, so it may only name columns both can see, such as AcRefDet or AcRefMast
        /// columns. Voucher and AllMast exist only in the child query.
        /// </summary>
        public DataSet getOutStandingLedgerByPartyId(string strCondi)
        {
            DataBase db = new DataBase();
            // Created up front so both FillDataset calls add their tables to this same DataSet.
            DataSet objDataSet = new DataSet();

            string strSql;

            // abs() drops the sign of the balance: Cr 100 and Dr 250 give a SUM of -150, reported
            // as 150. Detail rows with no matching live AcRefMast still come through the RIGHT
            // OUTER JOIN, with RefNo shown as 'ON A/C'.
            strSql = "SELECT  abs(SUM(AcRefDet.Cr - AcRefDet.Dr))  AS Bal, isnull(AcRefMast.RefNo,'ON A/C') as RefNo, AcRefMast.BillDt, AcRefMast.DueDt, AcRefDet.AcRefMastid,";
            strSql += " AcRefDet.AcMastId, AcRefDet.AcSubId";

            strSql += " FROM   AcRefMast "+ Settings.dbNoLockString +"   RIGHT OUTER JOIN";
            strSql += " AcRefDet ON AcRefMast.AcRefMastId = AcRefDet.AcRefMastid AND AcRefMast.R = 0 AND AcRefMast.T = 0 AND ";
            strSql += " AcRefDet.R = 0 AND AcRefDet.T = 0 ";

            strSql += " WHERE     (AcRefDet.R = 0) AND (AcRefDet.T = 0) ";

            strSql += " AND  " + strCondi;

            // Grouping also uses AcRefDet's own AcRefMastid, AcMastId and AcSubId. Detail rows
            // without a matching AcRefMast therefore still split by those values instead of
            // merging into one row.
            strSql += " GROUP BY AcRefMast.AcRefMastId, AcRefMast.AcSubId, AcRefMast.AcMastId, AcRefMast.RefNo, AcRefMast.BillDt, AcRefMast.DueDt,";
            strSql += " AcRefDet.AcRefMastid, AcRefDet.AcMastId, AcRefDet.AcSubId ORDER BY AcRefMast.RefNo Asc ";

            string strDetSql;
            // Lists each live detail line with its voucher sub-type name. The INNER JOIN on
            // Voucher drops lines whose voucher is missing or has a nonzero R or T. A missing
            // AcRefMast or AllMast row only leaves those columns null.
            strDetSql = " select AcRefMast.BillDt,AcRefMast.DueDt,isnull(AcRefMast.RefNo,'') as RefNo,AcRefDet.Dr,AcRefDet.AcMastid,AcRefDet.Cr,AllMast.Name as VoucherSubType,AcRefMast.AcRefMastId from AcRefDet "+ Settings.dbNoLockString +"";
            strDetSql = strDetSql + " left join AcRefMast "+ Settings.dbNoLockString +"  on AcRefDet.AcRefMastid=AcRefMast.AcRefMastId  and AcRefMast.R=0 and AcRefMast.T=0 and AcRefDet.R=0 and AcRefDet.T=0 ";
            strDetSql = strDetSql + " inner join Voucher "+ Settings.dbNoLockString +"  ON AcRefDet.voucherid=Voucher.VoucherId and Voucher.R=0 and voucher.T=0 ";
            strDetSql = strDetSql + " left join AllMast "+ Settings.dbNoLockString +"  ON voucher.vcTypeSubId=AllMast.AllMastId and AllMast.Type=2 and AllMast.R=0 and AllMast.T=0 where AcRefDet.R=0 and AcRefDet.T=0 ";
            strDetSql = strDetSql + " And  " + strCondi;

            using (IDbConnection cnn = db.GetConnection())
            {
                // Both fills use the one open connection, parent first. Each table is loaded under
                // the name in its string array, so callers find AcRefParent and AcRefChild by
                // name.
                db.FillDataset(cnn, CommandType.Text, strSql, objDataSet, new string[] { "AcRefParent" });
                db.FillDataset(cnn, CommandType.Text, strDetSql, objDataSet, new string[] { "AcRefChild" });
            }
            return objDataSet;
        }

        public DataSet getOutStandingGroup()
        {
            DataBase db = new DataBase();
            DataSet objDataSet = new DataSet();
            // Gives one balance row per account and sub-account across all live AcRefDet rows,
            // with no caller filter. As in the ledger query, abs() reports the size of Cr minus Dr
            // without its sign. Details whose AcMast row is missing still appear, with a null
            // Account.
            string strSql = " SELECT    abs(SUM(AcRefDet.Cr - AcRefDet.Dr))  AS Bal, AcMast.Account,";
            strSql = strSql + " AcRefDet.AcMastId, AcRefDet.AcSubId " +
                              " FROM   AcMast "+ Settings.dbNoLockString +"  RIGHT OUTER JOIN " +
                              " AcRefDet "+ Settings.dbNoLockString +"  ON AcMast.AcMastId = AcRefDet.AcMastid AND AcMast.R = 0 AND AcMast.T = 0 AND " +
                              " AcRefDet.R = 0 AND AcRefDet.T = 0 " +
                              " WHERE     (AcRefDet.R = 0) AND (AcRefDet.T = 0) " +
                              " GROUP BY AcMast.AcMastId, AcMast.Account," +
                              " AcRefDet.AcMastId, AcRefDet.AcSubId ORDER BY AcMast.Account Asc ";

            using (IDbConnection cnn = db.GetConnection())
            {
                // The single result table is named AcRefGroup.
                db.FillDataset(cnn, CommandType.Text, strSql, objDataSet, new string[] { "AcRefGroup" });
            }
            return objDataSet;
        }

        /// <summary>
        /// Get All OnAc Balance by acMastId And AcSUbId
        /// </summary>
        /// <param name="acMastId"></param>
        /// <param name="acSubId"></param>
        /// <returns></returns>
        public DataSet getAcRefPendingOnAcListByParty(string acMastId, string acSubId)
        {
            DataBase db = new DataBase();
            if (acSubId == null)
            {
                acSubId = string.Empty;
            }
            else
            {
                acSubId = " And AcRefSum.AcSubId='" + EscapeSqlValue(acSubId) + "'";
            }
            // Only summary rows with a null AcRefMastid and a nonzero Bal are returned: balances
            // not tied to any reference, the complement of getAcRefPendingListByParty. The columns
            // come straight from AcRefSum with no join.
            string strSql = "SELECT AcRefSum.AcMastId, AcRefSum.AcSubId, AcRefSum.AcRefMastid, AcRefSum.Bal FROM AcRefSum " + Settings.dbNoLockString + " " +
                              "Where AcRefSum.AcMastId='" + EscapeSqlValue(acMastId) + "' " + acSubId + " " +
                              "And Bal<>0 and AcRefSum.AcRefMastid IS NULL";

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Get Bal On A/c By Party
        /// </summary>
        /// <param name="acMastId"></param>
        /// <param name="acSubId"></param>
        /// <returns></returns>
        public decimal getBalOnAcByParty(string acMastId, string acSubId)
        {
            DataBase db = new DataBase();
            decimal balOnAc;
            balOnAc = 0;
            if (acSubId == null)
            {
                acSubId = string.Empty;
            }
            else
            {
                acSubId = " And AcSubId='" + EscapeSqlValue(acSubId) + "'";
            }
            // Sums the same rows that getAcRefPendingOnAcListByParty lists. ISNULL turns the NULL
            // that SUM gives over no rows into 0, so a party with no unlinked balance returns 0
            // rather than DBNull.
            string strSql = "SELECT ISNULL(SUM(Bal),0) as Bal " +
                            " FROM AcRefSum " + Settings.dbNoLockString + " Where AcMastId='" + EscapeSqlValue(acMastId) + "'" + acSubId + " And Bal<>0 AND AcRefMastId IS NULL";

            using (IDbConnection cnn = db.GetConnection())
            {
                // The unboxing cast needs the scalar to arrive as a boxed decimal; a value of
                // another runtime type throws InvalidCastException.
                balOnAc = (decimal)db.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            return balOnAc;
        }


        /// <summary>
        /// Get List of pending Party
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="strCondi"></param>
        /// <returns></returns>
        public DataSet getPendingList(string dt, string strCondi)
        {
            DataBase db = new DataBase();
            string strSql;
            string GroupByText = string.Empty;
            if ((dt != null) && (dt != string.Empty))
            {
                GroupByText = " ";
            }
            // A non-empty condition gets an AND prefix so it can follow the fixed R and T tests;
            // an empty one leaves the WHERE clause unchanged.
            if (strCondi != string.Empty)
            {
                strCondi = " AND " + strCondi;
            }

            // Returns one row per party and sub-account that has any live AcRefDet line, with
            // account, group and sub-account names. The GROUP BY lists every selected column, so
            // it works as a distinct list and no balance is computed. All joins are LEFT, so a
            // party is kept even when Account, AccountGrp, AcMast or AcRefMast rows are missing.
            // AcRefMast adds no selected columns, but strCondi can still test them.
            strSql = " SELECT AcRefDet.AcMastId, Account.Account,AcRefDet.AcMastId, AcRefDet.AcSubId,  Account.AcParentId,  AccountGrp.Account AS AccountGrp," +
                     "\tAcMast.Account AS acno ";
            strSql = strSql + " FROM    AcRefDet " + Settings.dbNoLockString + "   ";
            strSql = strSql + " LEFT OUTER JOIN   Account " + Settings.dbNoLockString + "  ON  AcRefDet.AcMastId =  Account.AcMastId and Account.R=0 ";
            strSql = strSql + " LEFT OUTER JOIN   AccountGrp " + Settings.dbNoLockString + "  ON  Account.AcParentId =  AccountGrp.AcMastId  and AccountGrp.R=0 ";
            strSql = strSql + " LEFT OUTER JOIN   AcMast " + Settings.dbNoLockString + "  ON  AcRefDet.AcSubId =  AcMast.AcMastId and  AcMast.R=0 ";
            strSql = strSql + " LEFT OUTER JOIN   AcRefMast " + Settings.dbNoLockString + "  ON  AcRefDet.AcRefMastid =  AcRefMast.AcRefMastId  and acrefmast.R=0 ";
            strSql = strSql + " WHERE AcRefDet.R=0 and AcRefDet.T=0 " + strCondi + GroupByText;

            strSql += " GROUP BY AcRefDet.AcMastId,Account.Account,AcRefDet.AcMastId, AcRefDet.AcSubId,  Account.AcParentId,  AccountGrp.Account ,AcMast.Account";




            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }


        public DataSet getPendingList(string strCondi)
        {
            DataBase db = new DataBase();
            string strSql;
            string GroupByText = string.Empty;
           
            // Same AND prefixing as the two-argument overload; WHERE 1=1 below gives the prefixed
            // text something to follow.
            if (strCondi != string.Empty)
            {
                strCondi = " AND " + strCondi;
            }

            strSql = "SELECT     AcRefSum.AcMastId, AcRefSum.AcSubId, AcRefSum.AcRefMastid, AcRefSum.Bal," +
             "  AcRefMast.RefNo, AcSub.Account AS SubAccount, Account.Account, AcRefMast.BillDt, AcRefMast.DueDt";

            // The nested joins read inside out. AccountGrp RIGHT JOIN Account is matched on the
            // account's own AcMastId. AcRefSum is LEFT JOINed to that on AcMastId and to AcSub on
            // AcSubId. Finally AcRefMast is RIGHT JOINed to the whole on AcRefMastid, so every
            // AcRefSum row comes back, with reference fields null where nothing matches.
            strSql = strSql + " FROM   AcRefMast " + Settings.dbNoLockString + "  RIGHT OUTER JOIN";

            strSql = strSql + " AcRefSum " + Settings.dbNoLockString + "  LEFT OUTER JOIN";

            strSql = strSql + " AccountGrp " + Settings.dbNoLockString + "  RIGHT OUTER JOIN";

            strSql = strSql + " Account " + Settings.dbNoLockString + "  ON AccountGrp.AcMastId = Account.AcMastId ON AcRefSum.AcMastId = Account.AcMastId LEFT OUTER JOIN";

            strSql = strSql + " AcSub " + Settings.dbNoLockString + "  ON AcRefSum.AcSubId = AcSub.AcMastId ON AcRefMast.AcRefMastId = AcRefSum.AcRefMastid";

            // This query applies no R, T or Bal tests of its own, so strCondi must carry any such
            // filter.
            strSql = strSql + " WHERE 1=1 " + strCondi + " " + GroupByText;

            using (IDbConnection cnn = db.GetConnection())
            {
                return db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Get Record count By AcRefMastId
        /// </summary>
        /// <param name="acRefMastId"></param>
        /// <returns></returns>
        public int getReccountByAcRefMastId(string acRefMastId)
        {
            DataBase db = new DataBase();
            // COUNT always returns one row, so obj is normally set. The count is read through its
            // string form, e.g. three live detail lines give "3" and then 3. A null result falls
            // through to 0.
            string strSql = " SELECT COUNT(AcRefDet.AcRefMastId) AS totcntRec " +
                            " FROM AcRefDet " + Settings.dbNoLockString + " WHERE AcRefDet.T = 0 AND AcRefDet.R = 0 AND " +
                            " AcRefDet.AcRefMastId ='" + EscapeSqlValue(acRefMastId) + "'";
            object obj;
            using (IDbConnection cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null)
            {
                return int.Parse(obj.ToString());
            }
            return 0;
        }

        public DataSet getPendingAcRefList(string filterConditions)
        {
            // The derived table AcRefWiseSum totals each reference's TDS, surcharge, cess and main
            // amounts as Cr minus Dr. HAVING keeps only references whose main balance is nonzero,
            // so one with Bal 0 but open TDS is dropped. filterConditions lands inside this
            // derived table, so it may only name AcRefMast and AcRefDet columns. Only AcRefDet.R
            // is tested here, not AcRefDet.T.
            string strSql = "(SELECT AcRefMast.AcRefMastId,  SUM(AcRefDet.TDSCr - AcRefDet.TDSDr) AS BalTds, SUM(AcRefDet.SurChargeCr - AcRefDet.SurChargeDr) AS BalSurcharge, SUM(AcRefDet.CessCr - AcRefDet.CessDr) AS BalCess, SUM(AcRefDet.Cr - AcRefDet.Dr) AS Bal " +
                            " FROM AcRefMast " + Settings.dbNoLockString + " INNER JOIN AcRefDet " + Settings.dbNoLockString + "  ON  AcRefMast.AcRefMastId = AcRefDet.AcRefMastId " +
                            " WHERE AcRefMast.R = 0 AND AcRefMast.T = 0 AND AcRefDet.R = 0 AND " + filterConditions + " " +
                            " GROUP BY AcRefMast.AcRefMastId " +
                            " HAVING SUM(AcRefDet.Cr - AcRefDet.Dr) <> 0) AS AcRefWiseSum";

            // The outer query adds reference, bill-type prefix and sub-account fields. The INNER
            // JOINs drop references without a live BILLMAST row or a matching VoucherBillTypeGrp
            // row. A missing AcSub row only leaves Account and Name null. Rows are ordered by
            // BillDt, then RefNo.
            strSql = "SELECT AcRefWiseSum.AcRefmastId,AcREFMAST.RefNo,AcRefmast.BIllDt, AcRefMast.ConAcmastId,AcRefWiseSum.BalTds,AcRefWiseSum.BalSurcharge, AcRefWiseSum.BalCess,AcRefWiseSum.Bal," +
                "         AcRefMast.AcMastId, AcRefMast.AcSubId, AcRefMast.AcHeadId,VoucherBillTypeGrp.Pfix AS VcPfix, " +
                "         AcSub.Account,Acsub.Name " +
                " FROM ACREFMAST  " + Settings.dbNoLockString + "  " +
                " INNER JOIN " + strSql +
                " ON ACREFMAST.ACREFMASTID = AcRefWiseSum.ACREFMASTID " +
                " INNER JOIN BILLMAST  " + Settings.dbNoLockString + "  ON ACREFMAST.BillMastId = Billmast.BIllmastId AND Billmast.R = 0 AND Billmast.T = 0 " +
                " INNER JOIN VoucherBillTypeGrp  " + Settings.dbNoLockString + "  ON BILLMAST.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId " +
                " LEFT OUTER JOIN AcSub   " + Settings.dbNoLockString + " ON ACREFMAST.AcSubId = AcSub.AcmastId  AND ACREFMAST.R = 0 AND ACREFMAST.T = 0" +
                " ORDER BY ACREFMAST.BILLDT ,ACREFMAST.REFNO ";

            DataSet dsAcRef;
            DataBase db = new DataBase();

            using (IDbConnection cnn = db.GetConnection())
            {
                dsAcRef = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsAcRef;

        }

        public decimal getPendingAcRefBalance(string filterConditions)
        {
            // GROUP BY AcRefMast.AcRefMastId yields one Bal row per matching reference, e.g. Cr
            // 500 and Dr 200 on a reference give 300. When nothing matches, there is no row at
            // all.
            string strSql = "SELECT SUM(AcRefDet.Cr - AcRefDet.Dr) AS Bal " +
                            " FROM AcRefMast " + Settings.dbNoLockString + " INNER JOIN AcRefDet " + Settings.dbNoLockString + "  ON  AcRefMast.AcRefMastId = AcRefDet.AcRefMastId " +
                            " WHERE AcRefMast.R = 0 AND AcRefMast.T = 0 AND AcRefDet.R = 0  AND " + filterConditions + "" +
                            " GROUP BY AcRefMast.AcRefMastId";

            object obj;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cnn, CommandType.Text, strSql);
            }

            // A null result becomes 0; any other value goes through its string form into
            // decimal.Parse.
            if (obj != null)
            {
                return decimal.Parse(obj.ToString());
            }
            return 0;

        }

        public DataSet getAcReferenceListByBillMastID(string billMastID, string voMastID)
        {
            // Returns one row per live AcRefDet line matching both ids, so a reference with
            // several such lines appears several times. The INNER JOINs also require a live
            // AcRefMast, a live BILLMAST and a matching VoucherBillTypeGrp row.
            string strSql = " SELECT AcRefDet.AcRefMastid,AcRefMast.RefNo,AcRefmast.BillDt, " +
                "VoucherBillTypeGrp.Pfix AS VcPfix " +
                " FROM AcRefDet " + Settings.dbNoLockString + "  " +
                " INNER JOIN AcRefMast  " + Settings.dbNoLockString + "  ON AcRefDet.AcRefMastid = AcRefMast.AcRefMastid " +
                " INNER JOIN  BILLMAST  " + Settings.dbNoLockString + "  ON AcRefMast.BillmastId = Billmast.BillmastId AND Billmast.R = 0 AND Billmast.T = 0 " +
                " INNER JOIN VoucherBillTypeGrp  " + Settings.dbNoLockString + "  ON BILLMAST.VcTypeId = VoucherBillTypeGrp.VoucherbilltypeId " +
                " WHERE AcRefMast.R = 0 AND AcRefMast.T = 0 " +
                " AND AcRefDet.R = 0 AND AcRefDet.T = 0 " +
                " AND AcRefDet.BillMastId ='" + EscapeSqlValue(billMastID) + "' AND AcRefDet.VoMastId ='" + EscapeSqlValue(voMastID) + "'";

            DataSet dsAcRef;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dsAcRef = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsAcRef;

        }

        public DataSet getAcRefDetList(string filterConditions)
        {
            DataBase db = new DataBase();

            // Returns only the detail and reference keys of live detail lines; filterConditions
            // follows AND as raw SQL and is expected to test AcRefDet columns.
            string strSql = "SELECT AcRefDetId,AcRefMastId " +
                               " FROM AcRefDet " + Settings.dbNoLockString + " WHERE AcRefDet.R = 0 AND " +
                               " AcRefDet.T = 0 AND " + filterConditions + "";
            DataSet dsAcRef;
            using (IDbConnection cnn = db.GetConnection())
            {
                dsAcRef = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsAcRef;
        }

        public DataSet getAcRefMastList(string filterConditions)
        {
            // The inner joins leave out references without a live Billmast row or a matching bill
            // type. VcPfix comes from the bill's type, not from the reference.
            string strSql = "SELECT AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt, VoucherBillTypeGrp.Pfix AS VcPfix" +
                            " FROM AcRefMast " + Settings.dbNoLockString + " INNER JOIN Billmast " + Settings.dbNoLockString + " ON AcRefMast.Billmastid = Billmast.BillmastId AND Billmast.R = 0 " +
                            " and Billmast.T = 0 " +
                            " INNER JOIN VoucherBillTypeGrp " + Settings.dbNoLockString + "  ON Billmast.vCtYPEiD = VoucherBillTypeGrp.VoucherbilltypeId " +
                            " WHERE AcRefMast.R = 0 AND AcRefMast.T = 0 " +
                            " AND " + filterConditions + "";

            DataSet dsAcRef;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dsAcRef = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsAcRef;
        }

        public DataSet getAcRefFeatureByAcRefmastID(string acRefMastID)
        {
            // Both joins are INNER, so a reference whose AcHeadId has no Account row, or whose
            // AcSubId has no AcSub row, returns an empty table. AcPfix comes from Account; Account
            // and Name come from AcSub.
            string strSql = "SELECT AcRefMast.RefNo, Account.Pfix As AcPfix, AcSub.Account,Acsub.Name " +
                            " FROM AcRefMast " + Settings.dbNoLockString + " INNER JOIN  Account  " + Settings.dbNoLockString + "  ON AcRefMast.AcHeadId = Account.AcMastId " +
                            " INNER JOIN  AcSub " + Settings.dbNoLockString + "  ON AcRefMast.AcSubId = AcSub.AcMastId " +
                            " WHERE Acrefmast.R = 0 AND AcRefmast.T = 0 AND AcRefMast.AcRefMastId ='" + EscapeSqlValue(acRefMastID) + "'";

            DataSet dsAcRef;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dsAcRef = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsAcRef;
        }


        public DataSet getAcRefSubLedger(string filterExpr, string orderString)
        {
            string dbNoLockString = Settings.dbNoLockString;

            // Each row is one detail line with its bill, reference, voucher type and narration.
            // The R tests in the INNER JOIN ON clauses filter just as WHERE tests would. A bill
            // with several live Narration rows repeats the line once per narration. ISNULL keeps a
            // missing narration from making Particulars NULL. The collector name is reached by
            // LEFT JOINs through billextra and AcMast, so lines without them keep
            // RepresentativeName null. Rows are ordered by bill date, TNo, then reference.
            string strSql = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.BillNo,Billmast.MId,Billmast.TNO,AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt, AcRefMast.BillAmt, AcRefMast.PartyBillNo, AcRefDet.AcRefDetId,"
                            + "AcRefDet.Dr, AcRefDet.Cr, Narration.Narration,VoucherBillType.Pfix as Vcpfix,VoucherBillType.Name AS VcName, Billmast.BillNo + ISNULL(Narration.Narration,'') AS Particulars "
                            + ", AcMast.Name as RepresentativeName "
                            + " FROM Billmast " + dbNoLockString
                            + " INNER JOIN AcRefDet " + dbNoLockString + " ON Billmast.BillmastId = AcRefDet.BillmastId AND AcRefDet.R = 0"
                            + " INNER JOIN AcRefMast " + dbNoLockString + " ON AcRefmast.AcRefMastId = AcRefDet.AcRefMastId AND AcRefMast.R = 0"
                            + " LEFT OUTER JOIN Narration " + dbNoLockString + " ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0 "
                            + " INNER JOIN  VoucherBillType  " + dbNoLockString + "  ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
                            + " left join billextra on billmast.billmastid = billextra.BillMastId and billextra.R = 0 "
                            + " Left join AcMast on billExtra.CollectorsubId = acmast.acmastid"
                            + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND " + filterExpr + " ORDER BY Billmast.Dt,Billmast.TNo,AcRefMast.AcRefMastId";

            DataSet dsAcRef;
            DataBase db = new DataBase();

            using (IDbConnection cnn = db.GetConnection())
            {
                dsAcRef = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsAcRef;
        }

        public decimal getAcRefSubBal(string filterExpr)
        {
            // SQL SUM over no matching rows gives NULL, which arrives as DBNull.Value, and the
            // check below turns that into 0. A filter matching rows with Cr 80 and Dr 30 gives 50.
            string strSql = "SELECT  " +
                "  SUM(Cr-Dr) AS BAL " +
                "FROM AcRefSubSum " + Settings.dbNoLockString + "" +
        "WHERE " + filterExpr;
            object obj;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                obj = db.ExecuteScalar(cnn, CommandType.Text, strSql);
            }
            if (obj != null && obj != System.DBNull.Value)
                return decimal.Parse(obj.ToString());
            return 0;
        }

        public DataSet getAcRefSubWiseClBalList(string filterExpr)
        {
            // Gives one row per live reference with its closing balance, Cr minus Dr over live
            // detail lines. HAVING drops settled references, and rows are ordered by BillDt, then
            // TNO. filterExpr joins the WHERE as raw SQL and can test AcRefMast or AcRefDet
            // columns.
            string strSql = "SELECT AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt,AcRefMast.PartyBillNo ,AcRefMast.PartyBilldt,  AcRefMast.BillAmt,AcRefMast.TNO,sum(AcRefDet.Cr-AcRefDet.Dr) as Bal " +
        "FROM AcRefMast " + Settings.dbNoLockString + "  INNER JOIN " +
        "AcRefDet " + Settings.dbNoLockString + "  ON AcRefMast.AcRefMastId = AcRefDet.AcRefMastId AND AcRefDet.R = 0 " +
        "WHERE acRefMast.R = 0 AND AcRefMast.T = 0 AND " + filterExpr +
        " GROUP BY AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt,AcRefMast.PartyBillNo ,AcRefMast.PartyBilldt, AcRefMast.BillAmt,AcRefMast.TNO " +
        "HAVING sum(AcRefDet.Cr-AcRefDet.Dr) <> 0 " +
        "ORDER BY AcRefMast.BillDt,AcRefMast.TNO";

            DataSet dsAcRef;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dsAcRef = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsAcRef;
        }



        public DataSet getAcRefWiseBalList(string filterExpr, string clDate)
        {
            // clDate is escaped and embedded as a quoted literal, so it must be text SQL Server
            // can convert to a date. DiffDays counts days from BillDt to clDate: a bill dated ten
            // days earlier gives 10, a later bill gives a negative number, and a null BillDt gives
            // 0 through ISNULL. HAVING keeps only open references. Rows sharing the same AcSub
            // prefix and number fields are sorted by bill date.
            string strSql = "SELECT AcRefMast.AcRefMastId, AcRefMast.RefNo, AcRefMast.BillDt,sum(AcRefDet.Cr-AcRefDet.Dr) as Bal,AcSub.AcActId, AcSub.AcPfix,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix,AcSub.Account, AcSub.AcMastId, AcSub.Name, AcSub.AcParentName, AcSub.AcPfix, ISNULL(datediff(d,AcRefMast.BillDt,'" + EscapeSqlValue(clDate) + "'),0) as DiffDays " +
        "FROM AcRefMast " +
                   "INNER JOIN AcRefDet " +
                   "  ON AcRefMast.AcRefMastId = AcRefDet.AcRefMastId AND AcRefDet.R = 0 " +
                   "INNER JOIN AcSub " +
                   "  ON AcRefMast.AcSubId = AcSub.AcmastId " +
               "WHERE acRefMast.R = 0 AND AcRefMast.T = 0 AND " + filterExpr +
               " GROUP BY AcRefMast.AcRefMastId,AcSub.AcActId,AcSub.AcPfix,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix,AcSub.Account, AcSub.AcMastId, AcSub.Name,AcSub.AcParentName,AcSub.AcPfix " +
               ",AcRefMast.RefNo, AcRefMast.BillDt " +
               "HAVING sum(AcRefDet.Cr-AcRefDet.Dr) <> 0 " +
               "ORDER BY AcSub.AcPfix,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix,AcRefMast.BillDt";

            DataSet dsAcRef;
            DataBase db = new DataBase();
            using (IDbConnection cnn = db.GetConnection())
            {
                dsAcRef = db.ExecuteDataset(cnn, CommandType.Text, strSql);
            }
            return dsAcRef;
        }
    }
}
