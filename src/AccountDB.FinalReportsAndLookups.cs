/*
 * Builds SQL text for accounting reports and single-value account lookups, runs it on a new
 * DataBase connection, and returns a DataSet, a scalar or a flag. Each method opens its own
 * connection in a using block, so no connection or transaction is shared between calls; only
 * postOrder opens a transaction. Most quoted IDs and dates go through escapeSql first, while
 * condition, filter and order fragments from callers are joined into the SQL exactly as given.
 * Where a listing filters by location or section, the value "#ALL" drops that filter.
 * getTotAcBalance calls getBalSheetByAcmastID before building its own query, and its shorter
 * overload takes the year start date from settings.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using Common;
using System.Windows.Forms;

#endregion

namespace DataAccess
{
    public partial class AccountDB
    {

        #region Sql Literal Escaping

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal. For example,
        /// O'Neil becomes O''Neil. A null value returns null, and C# concatenation turns that into
        /// an empty string, so the literal becomes ''. The same quoting also suits DataTable.Select
        /// expressions, which getNomastid relies on.
        /// </summary>
        private static string escapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        #endregion

        #region Daily Transcation Listing

        /// <summary>
        /// Returns one row per bill, not per voucher line. The inner query groups the bill's
        /// VOUCHER lines, sums CR and DR, and keeps the MAX of the account, head and sub IDs. The
        /// outer query then joins names, narration and location captions onto alias A. Because
        /// condiString is placed inside the inner WHERE, it must refer to BILLMAST or VOUCHER
        /// columns and must be a valid predicate, since it is joined with AND and never checked.
        /// </summary>
        public DataSet getVchWiseDailyTransaction(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString,string orderString)
        {

            //Filter Cond
            string cond = "1=1";

            // Starting from "1=1" lets each optional filter be appended with a leading AND,
            // whether or not an earlier filter was added.
            if (strLocation != "#ALL")
            {
                cond += " AND Billmast.LOCID ='" + escapeSql(strLocation) + "'";
            }
            if (strSubLocation != "#ALL")
            {
                cond += " AND Billmast.SECID ='" + escapeSql(strSubLocation) + "'";
            }

            // Without a caller order, rows are sorted by sub voucher type, then date, then the
            // prefix, number and suffix parts of the voucher number.
            if (orderString == null)
            {
                orderString = "A.VCTYPESUBID,A.DT,A.PFIX,A.VCNO,A.SFIX ";
            }
            else
            {
                // The outer SELECT can only see the derived table alias A, so caller columns
                // written against Billmast are rewritten to A. Replace is case-sensitive, so the
                // text is uppercased first. For example, "Billmast.Dt desc" becomes "BILLMAST.DT
                // DESC" and then "A.DT DESC".
                orderString = orderString.ToUpper();
                orderString = orderString.Replace("BILLMAST", "A");
            }

            //query
            string cmdString = "SELECT A.LOCID,A.SECID,A.DT,A.BILLMASTID,A.SFIX,A.VCNO,A.PFIX,A.BILLNO,A.MID, A.DR,A.CR,A.REFNO,  ISNULL(ACCOUNT.ACCOUNT,'') AS ACCOUNT, ISNULL(ACCOUNT.PFIX,'') AS ACPFIX, ISNULL(ACHEAD.PFIX,'') AS ACHEADPFIX,ISNULL(ACHEAD.ACCOUNT,'') AS CTRLACCOUNT, ISNULL(ACSUB.ACCOUNT,'') AS SUBNO,ISNULL(ACSUB.SHORTAC,'') AS SHORTAC, ISNULL(ACSUB.NAME,' ') AS NAME,  ISNULL(BILLADD.NAME,' ') AS BILLPARTYNAME,ISNULL(NARRATION.NARRATION,' ') AS NARRATION,  NOMAST.ABRV ,ISNULL(ACCOUNT.PFIX,'') + '-' + CASE WHEN BILLADD.NAME IS NULL THEN ISNULL(ACSUB.NAME,'') ELSE BILLADD.NAME END AS PARTICULARS,  VoucherBillType.Name AS VcSubName,VoucherBillType.Pfix As VcSubPfix,  LOCSEC.NAME AS LOCNAME,LOCSEC_A.NAME AS SECNAME  FROM " +
                                    "( SELECT BILLMAST.LOCID,BILLMAST.SECID,BILLMAST.NOMASTID,BILLMAST.BILLMASTID,BILLMAST.DT, BILLMAST.PFIX,BILLMAST.VCNO,BILLMAST.SFIX,  BILLMAST.BILLNO,BILLMAST.REFNO,BILLMAST.VCTYPESUBID,BILLMAST.MID,SUM(VOUCHER.CR) AS CR, SUM(VOUCHER.DR) AS DR, MAX(VOUCHER.ACMASTID) AS ACMASTID, MAX(VOUCHER.ACHEADID) AS ACHEADID,MAX(VOUCHER.ACSUBID) AS ACSUBID  " +
                                    "FROM BILLMAST " + Common.Settings.dbNoLockString + " INNER JOIN VOUCHER " + Common.Settings.dbNoLockString + " ON BILLMAST.BILLMASTID = VOUCHER.BILLMASTID AND VOUCHER.R = 0 " +
                                    "WHERE BILLMAST.T = 0 AND BILLMAST.R = 0 AND " + condiString + " AND " + cond + " AND  BILLMAST.DT >='" + escapeSql(fromDate) + "' AND BILLMAST.DT <='" + escapeSql(toDate) + "' " +
                                    "GROUP BY BILLMAST.BILLMASTID, BILLMAST.PFIX,BILLMAST.VCNO,BILLMAST.SFIX,BILLMAST.BILLNO,BILLMAST.VCTYPESUBID,BILLMAST.DT, BILLMAST.MID,BILLMAST.REFNO,BILLMAST.NOMASTID,BILLMAST.LOCID,BILLMAST.SECID) AS A  " +
                                    "LEFT JOIN BILLADD " + Common.Settings.dbNoLockString + " ON A.BILLMASTID = BILLADD.BILLMASTID AND BILLADD.R = 0  " +
                                    "LEFT JOIN NARRATION " + Common.Settings.dbNoLockString + " ON A.BILLMASTID = NARRATION.BILLMASTID AND NARRATION.R = 0  " +
                                    "INNER JOIN ACCOUNT " + Common.Settings.dbNoLockString + " ON A.ACMASTID = ACCOUNT.ACMASTID  " +
                                    "LEFT JOIN ACHEAD " + Common.Settings.dbNoLockString + " ON A.ACHEADID = ACHEAD.ACMASTID " +
                                    "LEFT JOIN ACSUB " + Common.Settings.dbNoLockString + " ON A.ACSUBID = ACSUB.ACMASTID " +
                                    "INNER JOIN NOMAST " + Common.Settings.dbNoLockString + " ON A.NOMASTID = NOMAST.NOMASTID " +
                                    "INNER JOIN VoucherBillType " + Common.Settings.dbNoLockString + " ON A.VCTYPESUBID = VoucherBillType.VoucherBillTypeiD " +
                                    "INNER JOIN LOCSEC " + Common.Settings.dbNoLockString + " ON A.LOCID = LOCSEC.LOCSECID AND LOCSEC.R = 0 " +
                                    "INNER JOIN LOCSEC LOCSEC_A " + Common.Settings.dbNoLockString + " ON A.SECID = LOCSEC_A.LOCSECID AND LOCSEC_A.R = 0 " +
                                    "ORDER BY " + orderString;

            //execute Command
            DataSet ds;
            // The connection is disposed when the using block ends, but the returned DataSet is
            // disconnected, so the caller can still read it.
            DataBase DB = new DataBase();
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;
        }

        #endregion


        #region Day wise Tran balance list

        /// <summary>
        /// Sums AcSum.bal per account per date in the date range. When an account has no rows on a
        /// date, that date is absent rather than zero; ISNULL only covers a group whose bal values
        /// are all NULL. condiString is joined with AND, so it must be a valid predicate.
        /// </summary>
        public DataSet getDayWiseTranbalList(string fromDt, string toDt, string locID, string secID, string condiString)
        {

            string cmdString = "SELECT ISNULL(SUM(bal),0) AS AMOUNT, Acmastid, dt" +
                               " FROM  AcSum " + Common.Settings.dbNoLockString +
                               " WHERE T = 0 AND Dt >='" + escapeSql(fromDt) + "' AND Dt <='" + escapeSql(toDt) + "' AND " + condiString;

            // The location and section filters have to be appended before the GROUP BY added
            // below, because SQL does not allow WHERE conditions after GROUP BY.
            if (locID != "#ALL")
            {
                cmdString += " AND LOCID = '" + escapeSql(locID) + "'";
            }
            if (secID != "#ALL")
            {
                cmdString += " AND SECID = '" + escapeSql(secID) + "'";
            }

            // The date ordering lets callers walk the rows day by day. Within one date, account
            // order is whatever the database returns.
            cmdString += " GROUP BY Acmastid,dt ORDER BY dt";

            DataSet ds;

            DataBase DB = new DataBase();
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;


        }
        #endregion

        #region Journal Listing

        /// <summary>
        /// Returns one row per live voucher line of each bill, with account, control and
        /// sub-account names, branch, voucher type and a localized sub-account name. The INNER
        /// JOINs to BillExtra and Narration drop any bill that lacks a live row in either table.
        /// filterCondiString and dtCondiString are both joined with AND, so each must be a
        /// non-empty predicate.
        /// </summary>
        public DataSet getJournalList(string filterCondiString, string dtCondiString, string orderString)
        {

            DataBase DB = new DataBase();

            // Both null and an empty string fall back to the default order. Voucher.SlNo comes
            // last so the lines of one bill keep their entry sequence.
            if (string.IsNullOrEmpty(orderString))
            {
                orderString = "Billmast.Dt,Billmast.Pfix,Billmast.Vcno,Billmast.Sfix,Voucher.SlNo ";
            }

            //query
            string cmdString = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.BillNo, voucher.Dr, voucher.Cr, voucher.Remark , Account.Account,Account.AccountK,AcHead.Pfix as CtrlAcPfix, AcSub.Account AS CtrlNo,AcSub.ShortAc,AcSub.Name, Narration.Narration, " +
                                "VoucherBillType.Name AS VcSubName,VoucherBillType.Pfix As VcSubPfix,Nomast.Abrv, " +
                                "LocSec.Name As BrName,LocSec.BrPfix, " +
                                "AcSubK.NameK " +
                                "FROM Billmast " + Common.Settings.dbNoLockString +
                                " INNER JOIN voucher " + Common.Settings.dbNoLockString +
                                " ON Billmast.BillmastId = voucher.BillMastId AND voucher.R = 0 " +
                                "INNER JOIN Account " + Common.Settings.dbNoLockString + " ON voucher.AcmastId = Account.AcmastId " +
                                "INNER JOIN BillExtra " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = BillExtra.BillmastId AND BillExtra.R = 0 " +
                                "INNER JOIN LocSec " + Common.Settings.dbNoLockString + " ON Billmast.LocId = LocSec.LocSecId AND LocSec.R = 0 " +
                                "LEFT JOIN AcHead " + Common.Settings.dbNoLockString + " ON voucher.AcHeadId = AcHead.acmastId " +
                                "LEFT JOIN AcSub " + Common.Settings.dbNoLockString + " ON voucher.AcSubId = AcSub.AcMastId " +
                                "INNER JOIN Narration " + Common.Settings.dbNoLockString + " ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0 " +
                                "INNER JOIN VoucherBillType " + Common.Settings.dbNoLockString + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId " +
                                "INNER JOIN Nomast " + Common.Settings.dbNoLockString + " ON Billmast.NomastId = Nomast.NomastId " +
                                "LEFT OUTER JOIN AcSubK " + Common.Settings.dbNoLockString + " ON Voucher.AcSubId = AcSubK.AcMastId " +
                                " AND AcSubK.Lang ='" + Common.Settings.generalSetting.lang.Trim() + "' " +
                                "WHERE Billmast.T = 0 AND Billmast.R = 0 AND " + filterCondiString + " AND " + dtCondiString + " ORDER BY " + orderString;

                                            
            //execute Command
            DataSet ds;
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;
        }

        #endregion

        #region Account Check
        /// <summary>
        /// Fills the caller's DataSet instead of returning a new one, and loads the rows into a
        /// table named "AcMast". Only rows with R=0, T=0 and Type 1 or 2 are included.
        /// </summary>
        public void getAcMastType(DataSet ds, string acmastID)
        {

            //query- 
            string cmdString = "SELECT * from AcMast " + Common.Settings.dbNoLockString +
                               " where AcMast.R=0 and AcMast.T=0 and (AcMast.Type=1 " +
                               " or AcMast.Type=2) ";
            
            // A null or empty acmastID skips the ID filter and loads every qualifying account. Any
            // other value narrows the result to at most that account.
            if (acmastID != null && acmastID != string.Empty )
            {
                cmdString += " AND Acmast.acmastId ='" + escapeSql(acmastID) + "'";
            }

            cmdString += " Order By pname,Account";

            DataBase DB = new DataBase();
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                DB.FillDataset(cnOLEDB, CommandType.Text, cmdString, ds, new string[] { "AcMast" });
            }
        }

        #endregion

        #region PostOrder

        /// <summary>
        /// Applies a prepared DataSet to the database inside a ReadCommitted transaction. When the
        /// entry is EntryEnum.Add, the rows are written through UpdateDataset; for any other value
        /// the transaction commits with nothing written and the method still returns true. The
        /// method either returns true or throws, and never returns false.
        /// </summary>
        public bool postOrder(DataSet ds, EntryEnum entry)
        {
            try
            {
                //Establish Connection
                DataBase DB = new DataBase();
                // The DataSet is prepared before any connection is opened, so a failure during
                // preparation also ends up in the DALException wrapper below.
                DB.prepareDsForUpdationWithoutEDT(ds);
                using (IDbConnection cnOLEDB = DB.GetConnection())
                {
                    IDbTransaction txnOLEDB = cnOLEDB.BeginTransaction(IsolationLevel.ReadCommitted);
                    if (entry == EntryEnum.Add)
                    {
                        DB.UpdateDataset(ds, entry, txnOLEDB);
                    }
                    txnOLEDB.Commit();
                    return true;
                }
            }
            catch (Exception ee)
            {
                // Any failure, whether in preparation, connection, update or commit, is rethrown
                // as DALException with the original exception and the DataSet attached, so callers
                // can inspect the rows that were being saved.
                throw new DALException("Updataion failure", ee, ds);
            }

        }

        #endregion

        #region GetNomastid

        /// <summary>
        /// Reads every live AcNoSec row for the account head and picks a NomastId from the most
        /// specific match. It tries location and section together first, then location alone, then
        /// a "#ALL" location row. If none match, it returns the first row's value, and if there are
        /// no rows it returns an empty string. For example, with rows (L1,S1,N5), (L1,S2,N6) and
        /// (#ALL,-,N9), the request L1/S3 gives N5, L2/S1 gives N9, and L1/S2 gives N6.
        /// </summary>
        public string getNomastid(string acheadId, string NolocId, string secId)
        {
            string nomastId = string.Empty;

            //query
            string cmdString = "SELECT isnull(NomastId,'') AS NomastId,NoLocId,SecId FROM AcNoSec " + Common.Settings.dbNoLockString +
                                " WHERE Acmastid='" + escapeSql(acheadId) + "' AND R=0 AND T=0 ";
            DataBase DB = new DataBase();
            DataSet ds;

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                // The query uses isnull so that a NULL NomastId comes back as '' instead of
                // DBNull.
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            if (ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["NomastId"] != null)
            {
                // The first row's value is stored here as the final fallback. It is returned when
                // none of the narrower Select filters below matches anything.
                nomastId = ds.Tables[0].Rows[0]["NomastId"].ToString();
            }
            else
            {
                return nomastId;
            }

            //LocId,SecId

            DataRow[] drs = ds.Tables[0].Select("NoLocId ='" + escapeSql(NolocId) + "' AND SecId ='" + escapeSql(secId) + "'");

            if (drs.Length !=0)
            {
                nomastId = drs[0]["NomastId"].ToString();
                return nomastId;
            }

            //LocId:
            drs = ds.Tables[0].Select("NoLocId ='" + escapeSql(NolocId) + "'");
            if (drs.Length != 0)
            {
                nomastId = drs[0]["NomastId"].ToString();
                return nomastId;
            }

            //others
            drs = ds.Tables[0].Select("NoLocId ='#ALL'");
            if (drs.Length != 0)
            {
                nomastId = drs[0]["NoMastId"].ToString(); ;
                return nomastId;
            }

            return nomastId;
        }

        #endregion

        #region Get Control/SubAc List By ParentId

        /// <summary>
        /// Returns the acmastId of each live child account whose Acparentid equals ParentID. If
        /// there are no children, the single table is empty.
        /// </summary>
        public DataSet getAclistByParentID(string ParentID)
        {
            DataBase DB = new DataBase();
            DataSet ds;
            string cmdString = "SELECT acmastId from aclist " + Common.Settings.dbNoLockString +
                               " WHERE Acparentid ='" + escapeSql(ParentID) + "' and R=0 and T =0";

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;

        }
        #endregion

        #region getReports

        #region Trading Account

        /// <summary>
        /// Lists every Account row with BalSheet = 2 in print order. Each Balance comes from the
        /// database function AcTrade, whose name is prefixed with Settings.dbFuncPfix. The function
        /// receives the date range, location, section and a literal 0, and ISNULL turns a NULL
        /// result into 0. Location and section are passed through unchanged, so any "#ALL" handling
        /// happens inside AcTrade.
        /// </summary>
        public DataSet getTradingAccount(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderString)
        {
            DataBase DB = new DataBase();


            string cmdString = "SELECT " +
                                "AcMastId, Account, AcSuperId, BalSheet, AcActId, AcParentId, Pfix, AcParentPrintOrder, Type, PrintOrder, AcparentName, " +
                                " ISNULL(" + Common.Settings.dbFuncPfix + "AcTrade(AcmastId,'" + escapeSql(fromDate) + "','" + escapeSql(toDate) + "','" + escapeSql(strLocID) + "','" + escapeSql(strSecID) + "',0),0) AS Balance " +
                                " FROM Account " + Common.Settings.dbNoLockString + " WHERE BalSheet = 2 ORDER BY AcParentPrintOrder,PrintOrder";




            //execute Command
            DataSet ds;
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;
        }

        #endregion



        #region Profit and loss account

        /// <summary>
        /// Uses the same column set and AcTrade balance as getTradingAccount, but selects accounts
        /// with BalSheet = 3.
        /// </summary>
        public DataSet getPandL(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderSting)
        {
            DataBase DB = new DataBase();


            string cmdString = "SELECT " +
                                "AcMastId, Account, AcSuperId, BalSheet, AcActId, AcParentId, Pfix, AcParentPrintOrder, Type, PrintOrder, AcparentName, " +
                                " ISNULL(" + Common.Settings.dbFuncPfix + "AcTrade(AcmastId,'" + escapeSql(fromDate) + "','" + escapeSql(toDate) + "','" + escapeSql(strLocID) + "','" + escapeSql(strSecID) + "',0),0) AS Balance " +
                                " FROM Account " + Common.Settings.dbNoLockString + " WHERE BalSheet = 3 ORDER BY AcParentPrintOrder,PrintOrder";




            //execute Command
            DataSet ds;
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;
        }

        #endregion

        #endregion

        #region GetAcName By AcSubId

        /// <summary>
        /// Looks up the Account text by the ID in AcMast, with no R or T filter. A null scalar
        /// gives an empty string.
        /// </summary>
        public string getAcNameByAcSubId(string acSubID)
        {
            DataBase DB = new DataBase();

            string cmdString = "SELECT AcMast.Account FROM AcMast " + Common.Settings.dbNoLockString +
                               " WHERE  AcMast.AcmastId ='" + escapeSql(acSubID) + "'";

            object obj;
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                obj = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return string.Empty;
            }

        }

        #endregion

        #region summerised vat report

        /// <summary>
        /// Pairs the totals of sales accounts with the totals of tax output accounts that share the
        /// same VatClass.TaxGroup. Both derived tables compute each account's amount with AcTrade
        /// over the same period, location and section. The LEFT OUTER JOIN keeps sales rows that
        /// have no matching output, with Vaccount and Vamount set to NULL. Several accounts in one
        /// group multiply rows: 2 sales accounts and 1 output account in a group give 2 rows, each
        /// repeating the output amount.
        /// </summary>
        public DataSet getSummerisedAcSalesWithTaxBreakUp(string fromDate, string toDate, string strLocID, string strSecID,
                                                          string condiString, string orderString)
        {
            DataBase DB = new DataBase();

            //Filter
            string cond = condiString + " AND VatClass.VatType = 'SALE'";
            // condiString is placed inside each derived table, so it can refer only to Account or
            // VatClass columns there.
            string tableforsales = "(SELECT Account.vatClassId,Account.Account,VatClass.TaxGroup, ISNULL(" + Common.Settings.dbFuncPfix + "AcTrade(Account.AcmastId,'" +
                                                      escapeSql(fromDate) + "','" + escapeSql(toDate) + "','" + escapeSql(strLocID) + "','" + escapeSql(strSecID) + 
															 "',0),0) AS Amount " +
                " FROM Account " +
                   Common.Settings.dbNoLockString +
                                    "  INNER JOIN  VatClass " + Common.Settings.dbNoLockString + " ON Account.vatClassId = VatClass.VatClassId " +
                                    " WHERE " + cond + ") AS TOTSALES";

             // Reassigning cond does not change tableforsales, because its text was already built
             // from the earlier value.
             cond = condiString + " AND VatClass.VatType IN ('OUTPUT','OUTPUTCST')";

            string tableforoutputs = "(SELECT Account.vatClassId,Account.Account,VatClass.TaxGroup, ISNULL(" + Common.Settings.dbFuncPfix + "AcTrade(Account.AcmastId,'" +
                                      escapeSql(fromDate) + "','" + escapeSql(toDate) + "','" + escapeSql(strLocID) + "','" + escapeSql(strSecID) +
                                      "',0),0) AS Amount " +
                " FROM Account " +
                   Common.Settings.dbNoLockString +
                                    "  INNER JOIN  VatClass " + Common.Settings.dbNoLockString + " ON Account.vatClassId = VatClass.VatClassId " +
                                    " WHERE " + cond + ") AS TOTVOUTPUT";


            string cmdString = "SELECT TOTSALES.Account,TOTSALES.TaxGroup,TOTSALES.Amount, TOTVOUTPUT.Account AS Vaccount,TOTVOUTPUT.TaxGroup,TOTVOUTPUT.Amount As Vamount " +
                " FROM " + tableforsales + " LEFT OUTER JOIN " + tableforoutputs + " ON TOTSALES.TaxGroup = TOTVOUTPUT.TaxGroup ";


            //execute Command
            DataSet ds;
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }
            return ds;
        }

        #endregion

        #region detailed vat report

        /// <summary>
        /// Lists each bill's voucher lines for the bill types '#3' and '#123' in the date range.
        /// Each line's amount is split into tax columns (Vdr, VCr) or ordinary columns (dr, Cr).
        /// Lines posted to the bill's own ACMASTID are left out, so only the other side of each
        /// bill appears.
        /// </summary>
        public DataSet getAcSalesRegWithTaxBreakUp(string fromDate, string toDate, string strLocID, string strSecID,
                                                  string condiString, string orderString)
        {
            DataBase DB = new DataBase();

            string cond = "1=1";
            if (strLocID != "#ALL")
            {
                // This assignment replaces "1=1" instead of appending to it. The section filter
                // then adds " AND ...", so both results are valid: "Billmast.LocId='L1' AND
                // Billmast.SecId='S1'" or "1=1 AND Billmast.SecId='S1'".
                cond = "Billmast.LocId ='" + escapeSql(strLocID) + "'";
            }
            if (strSecID != "#ALL")
            {
                cond += " AND Billmast.SecId ='" + escapeSql(strSecID) + "'";
            }

            // For each line, exactly one of the two pairs carries the amount. The second pair
            // tests VatType IS NULL explicitly because a NULL compared with != is not true in SQL,
            // and without that test lines from accounts with no VatClass would drop into neither
            // pair. TaxGroup falls back to the account name when there is no VatClass, so those
            // accounts group under their own name.
            string cmdString = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.BillNo, Billmast.VcNo, " +
                                " Billmast.RefNo, Billmast.LocId,  Billmast.SecId, Billmast.VcTypeId,  Billmast.VcTypeSubId, " +
                                " CASE WHEN VatClass.VatType = 'OUTPUT' OR VatClass.Vattype = 'OUTPUTCST' THEN Voucher.Dr else 0 end As Vdr, " +
                                " CASE WHEN VatClass.VatType = 'OUTPUT' OR VatClass.Vattype = 'OUTPUTCST' THEN Voucher.Cr else 0 end As VCr, " +
                                " CASE WHEN VatClass.VatType is null or (VatClass.VatType != 'OUTPUT' AND VatClass.Vattype != 'OUTPUTCST') THEN Voucher.Dr else 0 end As dr, " +
                                " CASE WHEN VatClass.VatType is null or (VatClass.VatType != 'OUTPUT' AND VatClass.Vattype != 'OUTPUTCST') THEN Voucher.Cr else 0 end As Cr, " +
                                " voucher.AcMastId, AccountGrp.PrintOrder As PrintOrderGrp, Account.Account, Account.vatClassId,Account.PrintOrder, " +
                                " CASE WHEN VatClass.VatClassId IS NULL THEN Account.Account  " +
                                "  ELSE VatClass.TaxGroup END AS TaxGroup,  VoucherBillType.Name AS VoucherBillTypeName,Nomast.Abrv AS NoAbrv " +
                                " FROM Billmast " + Common.Settings.dbNoLockString +
                                " INNER JOIN voucher " + Common.Settings.dbNoLockString +
                                " ON Billmast.BillmastId = voucher.BillMastId " +
                                " AND VOUCHER.ACMASTID <> BILLMAST.ACMASTID " +
                                " AND Voucher.R = 0 " +  
                                " INNER JOIN Account " + Common.Settings.dbNoLockString + " " +
                                " ON voucher.AcMastId = Account.AcMastId " +
                                " INNER JOIN AccountGrp " + Common.Settings.dbNoLockString +
                                " ON Account.AcParentId = AccountGrp.AcmastId " +
                                " LEFT OUTER JOIN  VatClass " + Common.Settings.dbNoLockString +
                                " ON Account.vatClassId = VatClass.VatClassId " +
                                " INNER JOIN BilltypeSet " + Common.Settings.dbNoLockString +
                                " ON  Billmast.VctypesUBID = BillTypeSet.AllmastID AND BillTypeSet.R = 0 " +
                                " INNER JOIN VoucherBillType " + Common.Settings.dbNoLockString +
                                " ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeID " +
                                " INNER JOIN " +
                                " NoMast " + Common.Settings.dbNoLockString + " " +
                                " ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0 " +
                                
                                " WHERE Billmast.R = 0 AND Billmast.T = 0 AND Billmast.Dt >='" + escapeSql(fromDate) + "' AND " +
                                " Billmast.Dt <='" + escapeSql(toDate) + "' AND " + cond + 
                                " AND (Billmast.VcTypeiD = '#3' or Billmast.VcTypeiD='#123' ) ORDER BY Billmast.VcTypeiD desc ,Billmast.Dt,Billmast.Vcno,AccountGrp.PrintOrder,Account.PrintOrder ";

            //execute Command
            DataSet ds;
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;
        }

        #endregion

        #region get BalSheetType By AcmastID

        /// <summary>
        /// Reads Account.BalSheet for the ID and parses it as an int. A DBNull result gives 0.
        /// </summary>
        public int getBalSheetByAcmastID(string acmastID)
        {
            DataBase DB = new DataBase();
            string cmdString = "SELECT BalSheet FROM Account " + Common.Settings.dbNoLockString +
                               " WHERE AcmastID ='" + escapeSql(acmastID) + "'";

            object obj;
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                obj = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (obj != DBNull.Value)
            {
                return int.Parse(obj.ToString());
            }
            else
            {
                return 0;
            }
        }

        #endregion

        #region get TotAcBalance

        /// <summary>
        /// Uses the location's yearStartDt from settings as the lower date bound that applies in
        /// the seven-argument overload.
        /// </summary>
        public Decimal getTotAcBalance(string acmastID, object acHeadID, object acSubID, string locID, string secID,
                                       bool isNonBlAllBal)
        {
            return getTotAcBalance(acmastID, acHeadID, acSubID, locID, secID, isNonBlAllBal,
                                   Common.Settings.locationInfo.yearStartDt);
        }

        /// <summary>
        /// Returns sum(cr) minus sum(dr) from AcSubSum for the account. The sum can be narrowed by
        /// head and sub-account, or by location and section when no sub-account is given. When no
        /// rows match, SUM returns NULL, which comes back as DBNull and is returned as zero.
        /// </summary>
        public Decimal getTotAcBalance(string acmastID, object acHeadID, object acSubID, string locID, string secID,
                                       bool isNonBlAllBal, string stryrStartDt)
        {
            DataBase DB = new DataBase();

            // This costs one extra database call. The BalSheet value decides whether the year
            // start bound may be applied below.
            int balSheetType = getBalSheetByAcmastID(acmastID);

            String strcmd = string.Empty;

            //FilterString
            String filterString = "AcmastId ='" + escapeSql(acmastID) + "'";

            bool isSubAc = false;

            // A null or empty head ID adds no filter. Non-string IDs are turned into text through
            // ToString inside escapeSql.
            if (acHeadID != null && acHeadID.ToString() != string.Empty && acHeadID.ToString() != "")
            {
                filterString += " AND AcHeadId ='" + escapeSql(acHeadID) + "'";
            }
            if (acSubID != null && acSubID.ToString() != string.Empty && acSubID.ToString() != "")
            {
                isSubAc = true;
                filterString += " AND AcSubID ='" + escapeSql(acSubID) + "'";
            }
            // When a sub-account is given, location and section are ignored. For example, acmastID
            // A1, acSubID S9 and locID L2 give "AcmastId ='A1' AND AcSubID ='S9'". "#ALL" also
            // skips these filters.
            if (!isSubAc && locID != null && locID != string.Empty && locID != "" && locID != "#ALL")
            {
                filterString += " AND LocID = '" + escapeSql(locID) + "'";
            }
            if (!isSubAc && secID != null && secID != string.Empty && secID != "" && secID != "#ALL")
            {
                filterString += " AND SecId ='" + escapeSql(secID) + "'";
            }


            if (balSheetType == 1)
            {
                strcmd = "select sum(cr)-sum(dr) As Balance from AcSubSum " + Common.Settings.dbNoLockString + " where " + filterString;
            }
            else
            {
                strcmd = "select sum(cr)-sum(dr) As Balance from AcSubSum " + Common.Settings.dbNoLockString + " where " + filterString;
                // Only accounts whose BalSheet is not 1 can be limited to entries on or after the
                // year start, and only when isNonBlAllBal is false.
                if (!isNonBlAllBal)
                {
                    strcmd = strcmd + " AND dt>='" + escapeSql(stryrStartDt) + "'";
                }
            }
            object obj;
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                obj = DB.ExecuteScalar(cnOLEDB, CommandType.Text, strcmd);
            }

            if (obj != DBNull.Value)
            {
                return Decimal.Parse(obj.ToString());
            }
            else
            {
                return Decimal.Zero;
            }

        }

        #endregion

        #region Get Invalid Account List

        /// <summary>
        /// Returns ID, name and prefix of Account rows with TYPE = 2 that match the caller's
        /// predicate, sorted by account name. paraCondiString is joined with AND and must not be
        /// empty.
        /// </summary>
        public DataSet getInvalidAcList(string paraCondiString)
        {
            DataBase DB = new DataBase();

            string cmdString = "SELECT ACMASTID,ACCOUNT,PFIX " +
                               " FROM Account " + Common.Settings.dbNoLockString + " WHERE TYPE = 2 AND " + paraCondiString + " ORDER BY ACCOUNT";

            //execute Command
            DataSet ds;

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;
        }

        #endregion

        #region Has SubAccount

        /// <summary>
        /// Returns true only when HasSubAc parses to exactly 1. Any other integer gives false, and
        /// text that is not an integer makes int.Parse throw FormatException.
        /// </summary>
        public bool isHasSubAc(string acmastId)
        {
            string cmdString = "SELECT Account.HasSubAc FROM Account " + Common.Settings.dbNoLockString +
                               " WHERE Account.AcmastId ='" + escapeSql(acmastId) + "'";
            object hasSubAc;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                hasSubAc = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (int.Parse(hasSubAc.ToString()) != 1)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region isAcmastId
        /// <summary>
        /// Any non-null scalar means a live Acmast row with R=0 and T=0 exists for the ID, so the
        /// value itself is never looked at.
        /// </summary>
        public bool isAcmastId(string acmastId)
        {
            string cmdString = "SELECT Acmast.AcmastId FROM Acmast " + Common.Settings.dbNoLockString + " WHERE R=0 AND T = 0 AND  Acmast.AcmastId ='" + escapeSql(acmastId) + "'";
            object result;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                result = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (result != null)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region is Link Sub Account

        /// <summary>
        /// Follows the same rule as isHasSubAc, applied to Account.LinkSub: the result is true only
        /// when the value parses to 1.
        /// </summary>
        public bool isLinkSub(string acmastId)
        {
            string cmdString = "SELECT Account.LinkSub FROM Account " + Common.Settings.dbNoLockString + 
                                " WHERE Account.AcmastId ='" + escapeSql(acmastId) + "'";
            object isLinkSub;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                isLinkSub = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (int.Parse(isLinkSub.ToString()) != 1)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region is BillToBill
        /// <summary>
        /// Follows the same rule, applied to Account.BillToBill: the result is true only when the
        /// value parses to 1.
        /// </summary>
        public bool isBillToBill(string acmastId)
        {
            string cmdString = "SELECT  BillToBill FROM Account " + Common.Settings.dbNoLockString +
                               " WHERE Account.AcmastId ='" + escapeSql(acmastId) + "'";
            object isBilltoBill;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                isBilltoBill = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (int.Parse(isBilltoBill.ToString()) != 1)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region isLnUsedMast
        /// <summary>
        /// Reads the flag from the joined ACHDEXTRA row with R = 0, and returns true only when it
        /// parses to 1.
        /// </summary>
        public bool isLnUsedMast(string acmastID)
        {
            string cmdString = "select achdextra.IsLnUsedMast FROM Account INNER JOIN ACHDEXTRA " +
                               " ON Account.ACMASTID = ACHDEXTRA.ACMASTID AND ACHDEXTRA.R = 0 " +
                                " WHERE Account.ACMASTID ='" + escapeSql(acmastID) + "'";
            object islnusedmast;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                islnusedmast = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (int.Parse(islnusedmast.ToString()) != 1)
            {
                return false;
            }
            else { return true; }
        }



        #endregion

        #region balSheet

        /// <summary>
        /// Returns BalSheet without the DBNull check that getBalSheetByAcmastID has. A NULL column
        /// turns into empty text, which int.Parse rejects with FormatException.
        /// </summary>
        public int balSheet(string acmastId)
        {
            string cmdString = "SELECT BalSheet FROM Account " + Common.Settings.dbNoLockString + " WHERE AcmastId ='" + escapeSql(acmastId) + "'";
            object balSheet;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                balSheet = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            return int.Parse(balSheet.ToString());
        }
        #endregion

        #region get PaySal DmdMast ID
        /// <summary>
        /// Both a null scalar and a DBNull scalar give an empty string, so callers can test a
        /// single value.
        /// </summary>
        public String getPaySalDmdMastID(string acmastId)
        {
            string cmdString = "SELECT Account.PaySalDmdMastID FROM Account " + Common.Settings.dbNoLockString +
                               " WHERE Account.AcmastId ='" + escapeSql(acmastId) + "'";
            object paySalDmdMastID;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                paySalDmdMastID = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (paySalDmdMastID != null && paySalDmdMastID != DBNull.Value)
            {
                return paySalDmdMastID.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion

        #region get By Command String

        /// <summary>
        /// Runs the caller's complete SQL text unchanged and returns the resulting DataSet.
        /// </summary>
        public DataSet getByCommandString(string cmdString)
        {
            DataSet ds;
            DataBase DB = new DataBase();

            //execute Command
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;
        }

        #endregion

        #region getAccountCounts
        /// <summary>
        /// Counts Acsub rows with type 3 under each parent account, split by location, and labels
        /// each count with the parent's account name.
        /// </summary>
        public DataSet getAccountCounts()
        {
            string cmdString = "select account.account,Acsub.locid,count(Acsub.account) as NoofAc " +
                             "FROM Acsub INNER JOIN account " +
                             " ON acsub.ACParentId = account.Acmastid   " +
                               " WHERE acsub.type = 3 " +
                             " group by account.Account,acsub.locid ";



            DataSet ds;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }
            return ds;
        }

        #endregion

        #region DpIntCalcType
        /// <summary>
        /// A null scalar gives 0, and any other value must parse as an int.
        /// </summary>
        public int getDpIntCalcType(string acmastID)
        {
            string cmdString = "SELECT DpIntCalcType FROM Account "+ Common.Settings.dbNoLockString + " WHERE AcmastId ='" + escapeSql(acmastID) + "'";
            object dpIntCalcType;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                dpIntCalcType = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            if (dpIntCalcType != null)
            {
                return int.Parse(dpIntCalcType.ToString());
            }

            return 0;
        }
        #endregion

        #region Function For Customer Account Max Acmastid
        /// <summary>
        /// Returns the text of the greatest ACMASTID among ACMAST rows with TYPE = 2.
        /// </summary>
        public string getMaxAcmastID()
        {
            string cmdString = "SELECT MAX(ACMASTID) AS MAXACMASTID FROM ACMAST WHERE TYPE = 2";
            object maxAcmastid;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                maxAcmastid = DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString);
            }

            return maxAcmastid.ToString();

        }
        #endregion

        #region Get Type by acmastID
        /// <summary>
        /// Convert.ToInt32 turns a null scalar into 0, so an ID that is not found reads as Type 0.
        /// </summary>
        public int getTypeByAcmastID(string acmastID)
        {
            string cmdString = "SELECT Type FROM Acmast "+ Common.Settings.dbNoLockString + "WHERE AcmastId ='" + escapeSql(acmastID) +"'";
            int Type;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                Type = Convert.ToInt32(DB.ExecuteScalar(cnOLEDB, CommandType.Text, cmdString));
            }
            return Type;
        }
        #endregion

        #region Customer Account - Update NpaLnCode 

        /// <summary>
        /// Sets NpaLnCode on every Loan row whose Acmast has the given parent. The UPDATE ... FROM
        /// join changes them all in one statement, and no transaction is opened.
        /// </summary>
        public void updateNpaLnCode(string acParentId, string npaLnCode)
        {
            string cmdString = "UPDATE Loan SET NpaLnCode ='" + escapeSql(npaLnCode) + "' FROM Acmast INNER JOIN Loan ON ACMAST.ACMASTID = LOAN.ACMASTID " +
                                " WHERE ACMAST.ACPARENTID = '" + escapeSql(acParentId) + "'";

            DataBase DB = new DataBase();
            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                DB.ExecuteNonQuery(cnOLEDB, CommandType.Text, cmdString);
            }

        }

        #endregion

        #region 5.Linked Transactions – Party wise register

        /// <summary>
        /// Returns one row per live voucher line posted to a sub-account, with that party's
        /// identity and address details. Because the Deposit join is LEFT OUTER, a sub-account with
        /// several deposit rows repeats each voucher line once per deposit. filterString is joined
        /// with AND and must not be empty.
        /// </summary>
        public DataSet getLinkedTranListPartyWise(string filterString, string orderString)
        {
            //orderString

            if (string.IsNullOrEmpty(orderString))
            {
                orderString = "AcSubAll.PartyNo,AcSubAll.Name";
            }

            string cmdString = "SELECT " +
                               " Billmast.Dt, " +
                               " voucher.Dr, voucher.Cr, AcSubAll.AcmastId, AcSubAll.Account, AcSubAll.salute, AcSubAll.Name, AcSubAll.Prelation, AcSubAll.Pname, AcSubAll.AcParentName, AcSubAll.AcPfix, " +
                               "  AcSubAll.DoorNo, AcSubAll.Add1, AcSubAll.Add2, AcSubAll.Add3, AcSubAll.PinCode, AcSubAll.POST, AcSubAll.PanNo, AcSubAll.VoterIdNo, " +
                               " AcSubAll.PassportNo, AcSubAll.RationCrdNo, AcSubAll.DLNo, AcSubAll.AddProofType, AcSubAll.BirthDt, AcSubAll.MemAcPfix, AcSubAll.PartyMastId,Acsuball.PartyNo, AcSubAll.MemberNo," +
                               "AcSubAll.AcOpenDt, " +
                               "Deposit.Dt AS DpDt, dbo.Deposit.DpAmt " +
                               " FROM Billmast INNER JOIN " +
                               " voucher ON Billmast.BillmastId = voucher.BillMastId INNER JOIN " +
                               " AcSubAll ON voucher.AcSubId = AcSubAll.AcMastId " +
                                " LEFT OUTER JOIN Deposit ON AcSubAll.AcMastId = Deposit.AcmastId " +
                               " WHERE Billmast.R = 0 AND Billmast.T = 0 AND VOUCHER.R =0 " +
                               " AND " + filterString + " ORDER BY " + orderString;



            DataSet ds;
            DataBase DB = new DataBase();

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, CommandType.Text, cmdString);
            }

            return ds;
        }

        #endregion

        #region GetRandDwithOpListbyLinkAc

        /// <summary>
        /// Calls the stored procedure getRandDwithOPByLinkAc with typed parameters. The values
        /// travel as parameters rather than inside the SQL text, so escapeSql is not applied. The
        /// date strings are declared as DbType.DateTime, so the data provider converts them.
        /// </summary>
        public DataSet getRanddwithOpByLinkAc(string AcMastId, string fromDt, string toDt, string yearstartdt, string locID, string secID)
        {
            DataSet ds = new DataSet();


            DataBase DB = new DataBase();
            DbCommand cmd = DB.getStoredProcCommand("getRandDwithOPByLinkAc");
            cmd.CommandType = CommandType.StoredProcedure;
            DB.addInParameter(cmd, "@acmastid", DbType.String, AcMastId);
            DB.addInParameter(cmd, "@fDt", DbType.DateTime, fromDt);
            DB.addInParameter(cmd, "@tDt", DbType.DateTime, toDt);
            DB.addInParameter(cmd, "@locId", DbType.String, locID);
            DB.addInParameter(cmd, "@secId", DbType.String, secID);
            DB.addInParameter(cmd, "@yearStart", DbType.DateTime, yearstartdt);

            using (IDbConnection cnOLEDB = DB.GetConnection())
            {
                ds = DB.ExecuteDataset(cnOLEDB, cmd);
            }
            return ds;
        }
        #endregion

    }
}
