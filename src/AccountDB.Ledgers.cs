/*
 * Builds SQL text for account ledger and balance reports, runs it and returns the result as a
 * DataSet, or as a single summed decimal for the two balance-by-ActId lookups. Each method starts
 * from fixed column lists and joins and pastes in caller-supplied predicate fragments, location
 * and section ids, and dates as quoted literals. It then opens a connection from
 * DataBase.GetConnection inside a using block and calls ExecuteDataset once. Shared inputs come
 * from Settings: the table-hint string placed after each table, the prefix for database function
 * names, the year start date and the language. Overloads without a year start date pass
 * Settings.locationInfo.yearStartDt on to the full version.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Windows.Forms;

using Common;
 
namespace DataAccess
{
    public partial class AccountDB
    {
        #region getLinkedAcHeadBalanceList
        /// <summary>
        /// <para>Dated    :       7-Jul-09</para>
        /// <para>Purpose  :       retrieve a given Lineked Acc Head Balance List</para>
        /// </summary> 
        public DataSet getLinkedAcHeadBalanceList(string condiString)
        {
            // Sums Trig_DayAc debits and credits per Account row, matched on Trig_DayAc.AcHeadId.
            // The inner join leaves out accounts with no Trig_DayAc rows. condiString is placed
            // right after WHERE, so it must be a complete predicate; an empty string leaves
            // nothing between WHERE and GROUP BY, and the server rejects the statement.
            string strSQL = "SELECT Account.AcMastId," +
                "Account.Pfix As AcPfix, " +
                "Account.Account,Account.AccountK," +
                "SUM(Trig_DayAc.Dr) As Dr, " +
                "SUM(Trig_DayAc.Cr) AS Cr " +
                " FROM Account " + Settings.dbNoLockString +
                " INNER JOIN  Trig_DayAc "+ Settings.dbNoLockString +" ON Account.AcMastId = Trig_DayAc.AcHeadId " +
                " WHERE " + condiString +
                " group by Account.AcMastId,Account.Pfix, Account.Account,Account.Accountk " +
                " order by Account.Account";

            DataSet dsLinkedAcHeadList = new DataSet();
            DataBase db = new DataBase();
            // The connection is disposed when the block ends, after ExecuteDataset has filled the
            // DataSet, so the caller gets an in-memory result with no open connection.
            using (IDbConnection connection = db.GetConnection())
            {
                dsLinkedAcHeadList = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsLinkedAcHeadList;
        }
        #endregion
        #region getALLLinkedAcGroupBalanceList
        /// <summary>
        /// <para>Dated    :       7-Jul-09</para>
        /// <para>Purpose  :       retrieve a given Lineked Acc Head Balance List</para>
        /// </summary> 
        public DataSet getALLLinkedAcGroupBalanceList(string condiString)
        {
            // Works like getLinkedAcHeadBalanceList but sums Voucher.Dr and Voucher.Cr matched on
            // Voucher.AcmastId. It also groups without AccountK, so that column is not in the
            // result.
            string strSQL = "SELECT Account.AcMastId," +
                "Account.Pfix As AcPfix, " +
                "Account.Account," +
                "SUM(Voucher.Dr) As Dr, " +
                "SUM(Voucher.Cr) AS Cr " +
                " FROM Account " + Settings.dbNoLockString +
                " INNER JOIN  Voucher " + Settings.dbNoLockString + " ON Account.AcMastId = Voucher.AcmastId " +
                " WHERE " + condiString +
                " group by Account.AcMastId,Account.Pfix, Account.Account " +
                " order by Account.Account";

            DataSet dsLinkedAcHeadList = new DataSet();
            DataBase db = new DataBase();
            using (IDbConnection connection = db.GetConnection())
            {
                dsLinkedAcHeadList = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsLinkedAcHeadList;
        }
        #endregion
        #region getAcLedger
        /// <summary>
        /// <para>Dated    :       7-Jul-07</para>
        /// <para>Purpose  :       retrieve a given A/C Ledger</para>
        /// </summary> 
        public DataSet getAcLedger(string fromDate, string toDate, string strLocId, string strSecId, string condiString, string orderSting)
        {
            // Dates go through Utility.CleanDate before being quoted into the SQL; no other method
            // in this class does this.
            fromDate = Utility.CleanDate(fromDate);
            toDate = Utility.CleanDate(toDate);

            DataBase db = new DataBase();

            // "1=1" is a starting predicate, so each optional filter can be appended with a
            // leading AND. If both filters are skipped, it still leaves a valid condition.
            // Example: strLocId "L1" and strSecId "#ALL" give "1=1 AND voucher.LocId = 'L1'".
            string strLSCondi = "1=1";
            // LocationId Matching Condition
            if (strLocId != null && strLocId != "#ALL")
            {
                // A null id or "#ALL" leaves the location unrestricted; any other value is quoted
                // as a literal.
                strLSCondi = strLSCondi + " AND voucher.LocId = '" + strLocId + "'";
            }
            // SectionId Matching Condition
            if (strSecId != null && strSecId != "#ALL")
            {
                strLSCondi = strLSCondi + " AND Voucher.SecId = '" + strSecId + "'";
            }

            //Choose Special Transaction
            string strDateCondition = "Billmast.Dt <='" + toDate + "'";

            // toDate is always the upper bound. A null or empty fromDate (after cleaning) drops
            // the lower bound, so the ledger starts from the earliest bill. Example: fromDate ""
            // gives "Billmast.Dt <='<to>'"; fromDate F gives "Billmast.Dt >='F' AND Billmast.Dt
            // <='<to>'".
            if (fromDate != null && fromDate != string.Empty)
            {
                strDateCondition = "Billmast.Dt >='" + fromDate + "' AND " + strDateCondition;
            }

            string strIsolation = Settings.dbNoLockString;

            // Returns one row per voucher line of each bill that passes the date, location/section
            // and caller filters, with R = 0 required on every joined table. The inner joins to
            // VoucherBillType and Nomast drop bills with no matching row there, while the left
            // joins only add NULL columns. PARTICULARS concatenates the left-trimmed description
            // account, bill address name, remark and narration; each is wrapped in ISNULL so that
            // one missing piece does not make the whole text NULL. Ordering by AcmastId, then
            // date, then TNo keeps each account's lines together in posting order.
            string strSQL = "SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId,Billmast.MId, " +
                "Billmast.TNO,voucher.Dr,voucher.Cr,Voucher.Remark, " +
                "ISNULL(DescACMast.Account,'') as DescAccount,ISNULL(DescACMast.AccountK,'') as DescAccountK, " +
                "Achead.account as Achead,Achead.accountK as AcheadK, AcSub.account as Acsubno, AcSub.ShortAc, " +
                "AcSub.LocId AS AcSubLocId,AcHead.Pfix As AcHeadPfix,  " +
                "VoucherBillType.Pfix as VcPfix, " +
                "Narration.Narration,BillAdd.Name,  " +
                "ltrim(ISNULL(DescACMast.Account,''))+ ltrim(ISNULL(BillAdd.Name,'')) + ltrim(ISNULL(Voucher.Remark,''))+ltrim(ISNULL(Narration.Narration,'')) AS PARTICULARS,  " +
                "Nomast.Abrv AS NoAbrv,AcSub.Name AS AcSubName, " +
                "acsub.AaDharIDNO,acsub.VoterIdNo,acsub.RationCrdNo,acsub.DlNo " +
                "FROM Billmast " + strIsolation + 
                "INNER JOIN Voucher " + strIsolation + " ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0" +
                " LEFT JOIN Narration " + strIsolation +" ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0" +
                " LEFT JOIN DescACMast " + strIsolation +" ON voucher.DescAcMastId = DescACMast.acmastid AND DescACMast.R = 0" +
                " LEFT JOIN Achead " + strIsolation +" ON Voucher.AcHeadId = Achead.AcmastId AND Achead.R = 0" +
                " LEFT JOIN AcSub " + strIsolation +" ON Voucher.AcSubId = AcSub.AcmastId AND AcSub.R = 0" +
                " INNER JOIN VoucherBillType " + strIsolation +" ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0" +
                " LEFT JOIN BillAdd " + strIsolation +" ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0" +
                " INNER JOIN Nomast " + strIsolation + " ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0" +
                " WHERE Billmast.R = 0 AND Billmast.T = 0 AND " + strDateCondition +
                " AND " + strLSCondi +
                " AND " + condiString +
                " ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo";

            DataSet dsAcLedg;
            // ExecuteDataset runs the text as-is, so any error in the assembled fragments surfaces
            // here as an exception from the data layer.
            using (IDbConnection connection = db.GetConnection())
            {
                dsAcLedg = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsAcLedg;
        }
        #endregion
        #region getAcLedgerEntrywiseSummerised
        /// <summary>
        /// <para>Dated    :       7-Jul-07</para>
        /// <para>Purpose  :       Retrieve a given A/C Ledger Entrywise Summerised</para>
        /// </summary> 
        public DataSet getAcLedgerEntrywiseSummerised (string fromDate, string toDate, string strLocId, string strSecId, string condiString, string orderSting)
        {
            // Unlike getAcLedger, the dates are neither cleaned nor optional. Both bounds are
            // always written into the SQL, so the caller must pass both in a form the database can
            // compare with Billmast.dt.
            DataBase db = new DataBase();

            string strLSCondi = "1=1";
            // LocationId Matching Condition
            if (strLocId != null && strLocId != "#ALL")
            {
                // A null id or "#ALL" skips this filter, the same as in getAcLedger.
                strLSCondi = strLSCondi + " AND Voucher.LocId = '" + strLocId + "'";
            }
            // SectionId Matching Condition
            if (strSecId != null && strSecId != "#ALL")
            {
                strLSCondi = strLSCondi + " AND Voucher.SecId = '" + strSecId + "'";
            }

            string strIsolation = Settings.dbNoLockString;
            
            // Collapses the voucher lines of a bill to one row per voucher AcmastId, with Dr and
            // Cr summed. Example: a bill with two lines to one account, debiting 100 and 50,
            // yields a single row with DR 150. Remark is returned as an empty string because
            // per-line remarks cannot be grouped, and PARTICULARS leaves the remark out for the
            // same reason. SQL Server requires every non-aggregated select expression to appear in
            // GROUP BY, so the ISNULL and concatenation expressions are repeated there verbatim;
            // any change to the select list must be mirrored there.
            string strSQL = "SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId,Billmast.MId, " +
                "Billmast.TNO,Voucher.AcmastId,SUM(voucher.Dr) AS DR,SUM(voucher.Cr) AS CR,'' As Remark, " +
                "ISNULL(DescACMast.Account,'') as DescAccount,ISNULL(DescACMast.AccountK,'') as DescAccountK, " +
                "Achead.account as Achead,Achead.accountK as AcheadK, AcSub.account as Acsubno,AcSub.ShortAc, " +
                "AcSub.LocId AS AcSubLocId,AcHead.Pfix As AcHeadPfix,  " +
                "VoucherBillType.Pfix as VcPfix, " +
                "Narration.Narration,BillAdd.Name,  " +
                "ltrim(ISNULL(DescACMast.Account,''))+ ltrim(ISNULL(BillAdd.Name,'')) + ltrim(ISNULL(Narration.Narration,'')) AS PARTICULARS,  " +
                "Nomast.Abrv AS NoAbrv " +
                "FROM Billmast " + strIsolation +
                "INNER JOIN Voucher " + strIsolation + " ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0" +
                " LEFT JOIN Narration " + strIsolation + " ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0" +
                " LEFT JOIN DescACMast " + strIsolation + " ON voucher.DescAcMastId = DescACMast.acmastid AND DescACMast.R = 0" +
                " LEFT JOIN Achead " + strIsolation + " ON Voucher.AcHeadId = Achead.AcmastId AND Achead.R = 0" +
                " LEFT JOIN AcSub " + strIsolation + " ON Voucher.AcSubId = AcSub.AcmastId AND AcSub.R = 0" +
                " INNER JOIN VoucherBillType " + strIsolation + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0" +
                " LEFT JOIN BillAdd " + strIsolation + " ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0" +
                " INNER JOIN Nomast " + strIsolation + " ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0" +
                " WHERE Billmast.R = 0 AND Billmast.T = 0 AND " +
                " Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'" +
                " AND " + strLSCondi +
                " AND " + condiString +
                " GROUP BY Billmast.BillMastId,Billmast.Dt,Billmast.TNO,Billmast.BillNo,Billmast.RefNo,Billmast.MId, " +
                "Voucher.AcmastId, ISNULL(DescACMast.Account,'') ,ISNULL(DescACMast.AccountK,'') , Achead.account ,Achead.accountK , AcSub.account , AcSub.ShortAc, " +
                "AcSub.LocId ,AcHead.Pfix ,  " +
                "VoucherBillType.Pfix , " +
                "Narration.Narration,BillAdd.Name,  " +
                "ltrim(ISNULL(DescACMast.Account,''))+ ltrim(ISNULL(BillAdd.Name,'')) + ltrim(ISNULL(Narration.Narration,'')),  " +
                "Nomast.Abrv " +
                " ORDER BY Voucher.AcmastId,Billmast.Dt,Billmast.TNo";

            DataSet dsAcLedger;
            using (IDbConnection connection = db.GetConnection())
            {
                dsAcLedger = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsAcLedger;
        }
        #endregion
        #region getMultiAcLedger
        /// <summary>
        /// Overload function for Financial Year Starting Balance
        /// </summary>
        public DataSet getMultiAcLedger(string fromDate, string toDate, string strLocId, string strSecId, string condiString, string orderSting)
        {
            // Uses the current location's year start date as the opening-balance base.
            return getMultiAcLedger(fromDate, toDate, strLocId, strSecId, condiString, orderSting, Settings.locationInfo.yearStartDt);
        }

        /// <summary>
        /// <para>Dated    :       7-Jul-07</para>
        /// <para>Purpose  :       Summerised Multi A/C Ledger</para>
        /// </summary> 
        public DataSet getMultiAcLedger(string fromDate, string toDate, string strLocId, string strSecId, string condiString, string orderSting, string strYearStartDt)
        {
            DataBase db = new DataBase();
            condiString = condiString.Replace("voucher", "account");
            string strIsolation = Settings.dbNoLockString;
            // TOTOPBAL holds one row per account matching the condition, with its opening balance
            // from the database function AcOpBal (name prefixed by Settings.dbFuncPfix). The
            // function receives fromDate, the year start, and the raw location and section ids,
            // including "#ALL". ISNULL turns a NULL result into 0.
            string strTotalOpBal = "(SELECT Account.AcMastId,Account.Account,Account.Pname,ISNULL(" + Settings.dbFuncPfix +
                                    "AcOpBal(Account.AcmastId,'" + fromDate + "','" + strYearStartDt + "','" + strLocId + "','" + strSecId + "' ),0) AS OPBAL " +
                                    "FROM Account " + strIsolation + " WHERE " + condiString + ") AS TOTOPBAL";

            // There is no null test here: a null id is not equal to "#ALL", and C# concatenates it
            // as an empty string, producing "Voucher.LocId = ''".
            string strLSCondi = "1=1";
            // LocationId Matching Condition
            if (strLocId != "#ALL")
            {
                strLSCondi = strLSCondi + " AND Voucher.LocId = '" + strLocId + "'";
            }
            // SectionId Matching Condition
            if (strSecId != "#ALL")
            {
                strLSCondi = strLSCondi + " AND voucher.SecId = '" + strSecId + "'";
            }

            condiString = condiString.Replace("account", "voucher");
            // TOTDRCR holds the individual voucher lines in the date range for the same accounts,
            // with bill, sub-account, narration and address details attached. Both date bounds are
            // always applied.
            string strTotalDrCr = "" +
                                  "(SELECT Billmast.BillNo,Billmast.RefNo,Billmast.Dt,Billmast.BillMastId,Billmast.TNO, " +
                                  "Billmast.MId, " +
                                  "Voucher.AcmastId,voucher.Dr,voucher.Cr,Voucher.Remark, ISNULL(DescACMast.Account,'') as DescAccount, " +
                                  "AcSub.account as Acsubno,AcSub.ShortAc, AcSub.LocId AS AcSubLocId, " +
                                  "VoucherBillType.Pfix as VcPfix, " +
                                  "Narration.Narration,BillAdd.Name, " +
                                  "Nomast.Abrv As NoAbrv " +
                                  " FROM Billmast " + strIsolation +
                                  " INNER JOIN voucher " + strIsolation + " ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0" +
                                  " LEFT JOIN Narration " + strIsolation +
                                  " ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0" +
                                  " LEFT JOIN DescACMast " + strIsolation +
                                  " ON voucher.DescAcMastId = DescACMast.acmastid AND DescACMast.R = 0" +
                                  " LEFT JOIN AcSub " + strIsolation + " ON Voucher.AcSubId = AcSub.AcmastId AND AcSub.R = 0" +
                                  " INNER JOIN VoucherBillType " + strIsolation + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0" +
                                  " LEFT JOIN BillAdd " + strIsolation + " ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0" +
                                  " INNER JOIN Nomast " + strIsolation + " ON Nomast.NomastId = Billmast.NomastId AND Nomast.R = 0" +
                                  " WHERE Billmast.R = 0 AND Billmast.T = 0 AND " +
                                  " Billmast.dt >= '" + fromDate + "' AND Billmast.dt <= '" + toDate + "'" +
                                  " AND " + strLSCondi +
                                  " AND " + condiString + " )AS TOTDRCR";

            // The left outer join keeps every account from TOTOPBAL even when it had no lines in
            // the range. Such an account appears once, with its opening balance and NULLs in all
            // TOTDRCR columns. Rows are ordered by Pname, then date and TNO, so each account's
            // lines follow one another.
            string strSQL = "SELECT TOTOPBAL.AcmastId,TOTOPBAL.Account,TOTOPBAL.opbal, TOTDRCR.* FROM " +
                             strTotalOpBal +
                            " LEFT OUTER JOIN " + strTotalDrCr +
                            " ON TOTOPBAL.AcmastId = TOTDRCR.AcmastId " +
                            " ORDER BY TOTOPBAL.Pname,TOTDRCR.Dt,TOTDRCR.TNO";

            DataSet dsAcLedg;
            using (IDbConnection connection = db.GetConnection())
            {
                dsAcLedg = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsAcLedg;
        }
        #endregion
        #region getAcLedgerbalance
        /// <summary>
        /// <para>Dated    :       7-Jul-07</para>
        /// <para>Purpose  :      Retrieve a given A/C Ledger Balance</para>
        /// </summary> 
        public DataSet getAcLedgerbalance(string condiString, string balCondiString,
                                        string dtCondiString, string acsubViewCondiString, string orderString)
        {
            // A missing order, or the neutral "1=1", falls back to sorting by branch prefix, print
            // order and the account number parts.
            if (orderString == null || orderString == string.Empty || orderString == "" || orderString == "1=1")
            {
                orderString = "AcSub.BrPfix,AcSub.PrintOrder,AcSub.Pfix,AcSub.Vcno,AcSub.Sfix";
            }

            DataBase db = new DataBase();
            // Callers phrase condiString against voucher; it is retargeted to AcSubSum,
            // case-sensitively, for the inner query.
            condiString = condiString.Replace("voucher", "acsubsum");

            // LedgBalance adds up AcSubSum.bal per main account, head and sub-account after
            // applying condiString and dtCondiString. Both fragments are joined with AND, so
            // neither may be empty.
            string strLedgBalance = "(SELECT AcSubSum.AcMastId, " +
                                    "AcSubSum.AcHeadId, " +
                                    "AcSubSum.AcSubId, " +
                                    " SUM(AcSubSum.bal) As Bal" +
                                    " FROM AcSubSum " + Settings.dbNoLockString +
                                    " WHERE " + condiString +
                                    " AND " + dtCondiString +
                                    " GROUP BY AcSubSum.AcMastId,AcSubSum.AcHeadId, AcSubSum.AcSubId) AS LedgBalance";

            // The inner join to AcSub drops balances whose sub-account has no AcSub row. AcSubK is
            // left-joined for the current language from Settings.generalSetting.lang (trimmed),
            // accepting a NULL PartyLang or one equal to that language, so the localized columns
            // are NULL when no translation exists. acsubViewCondiString and balCondiString run
            // after the aggregation. A balance filter can therefore test the summed value, for
            // example "LedgBalance.Bal <> 0".
            string strSQL = "SELECT LedgBalance.AcMastId,LedgBalance.AcHeadId,LedgBalance.AcSubId, " +
                            " ISNULL(LedgBalance.Bal,0) AS Bal, AcSub.Account, AcSub.Pfix, AcSub.Pzero, AcSub.Vcno, AcSub.Sfix," +
                            "AcSub.ShortAc,AcSub.PartyMastId, AcSub.salute, AcSub.Name, AcSub.Prelation, AcSub.Pname, " +
                            "AcSub.DoorNo, AcSub.Add1, AcSub.Add2, AcSub.Add3, AcSub.Post, " +
                            "AcSub.PinCode, AcSub.AcOpenDt," +
                            "AcSub.EccNo As RefNo, " +
                            "AcSub.BrPfix, AcSub.BrName, AcSub.LocId," +
                            "AcSub.contactperson, " +
                            "AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, AcSubK.Add3K, AcSubK.PostK, AcSubK.SaluteK," +
                            "AcSub.AcSuperId,AcSub.AcParentName,AcSub.AcParentNameK" +
                            " FROM " + strLedgBalance + " INNER JOIN AcSub " + Settings.dbNoLockString + 
                            " ON LedgBalance.AcSubId = AcSub.AcmastId" +
                            " LEFT OUTER JOIN AcSubK " + Settings.dbNoLockString + " ON AcSub.AcmastId = AcSubK.AcmastId " +
                            " AND AcSubK.LANG ='" + Settings.generalSetting.lang.Trim() + "' " +
                            " AND (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Settings.generalSetting.lang.Trim() + "')" +
                            " WHERE " + acsubViewCondiString +
                            " AND " + balCondiString +
                            " ORDER BY " + orderString;

            DataSet dsAcLedgerBal;
            using (IDbConnection connection = db.GetConnection())
            {
                dsAcLedgerBal = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsAcLedgerBal;
        }
        #endregion
        #region getAcGroupLedger
        /// <summary>
        /// Overload function for Financial Year With Opening Balance
        /// </summary>
        public DataSet getAcGroupLedger(string toDate, string strLocation, string strSubLocation, string strParentId, string condiString, string orderSting)
        {
            // Uses the current location's year start date for the closing-balance calculation.
            return getAcGroupLedger(toDate, strLocation, strSubLocation, strParentId, condiString, orderSting, Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// <para>Dated    :      7-Jul-07</para>
        /// <para>Purpose  :      Retrieve account groupwise ledger </para>
        /// </summary> 
        public DataSet getAcGroupLedger(string toDate, string strLocation, string strSubLocation, string strParentId, string condiString, string orderSting, string strYearStartDt)
        {
            DataBase db = new DataBase();
            // Lists the accounts directly under strParentId with their closing balance as of
            // toDate from AcClBal and a row count from RecCount. Both functions receive the
            // location and sub-location as given. AcClBal is called again in WHERE, because a
            // select alias cannot be used there, and accounts whose closing balance is zero are
            // excluded. Example: a child account with closing balance 0 does not appear even if
            // RecNo is positive.
            string strSQL = "SELECT AccountGrp.Account As AcParentName," +
                            "Account.AcParentId," +
                            "Account.Pfix, Account.Account,Account.AccountK,Account.AcMastId,Account.Type,Account.Pname," +
                            "AccountGrp.AccountK As AcParentNameK, " +
                            " ISNULL(" + Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + toDate + "','" + strYearStartDt + "','" + strLocation + "','" + strSubLocation + "' ),0) AS BAL ," +
                            " ISNULL(" + Settings.dbFuncPfix + "RecCount(Account.AcmastId,'" + toDate + "','" + strLocation + "','" + strSubLocation + "' ),0) AS RecNo " +
                            " FROM Account " + Settings.dbNoLockString +
                            " inner join AccountGrp " + Settings.dbNoLockString +
                            " ON Account.AcParentId = AccountGrp.AcMastId " +
                            " WHERE Account.AcParentId='" + strParentId + "'" +
                            " AND ISNULL(" + Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + toDate + "','" + strYearStartDt + "','" + strLocation + "','" + strSubLocation + "' ),0) <> 0 " +
                            " ORDER BY Account.Pname";

            DataSet dsGrpBal;
            using (IDbConnection connection = db.GetConnection())
            {
                dsGrpBal = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsGrpBal;
        }

        #endregion
        #region getMultiAcGroupLedger
        /// <summary>
        /// Overloaded function for Financial Year With Opening Balance
        /// </summary>
        public DataSet getMultiAcGroupLedger(string toDate, string strLocID, string strSecID, string condiString, string orderSting)
        {
            // Uses the current location's year start date for the closing balance.
            return getMultiAcGroupLedger(toDate, strLocID, strSecID, condiString, orderSting, Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Retrieve a given A/C Ledger's Closing Balance hierachy wise
        /// </summary>
        public DataSet getMultiAcGroupLedger(string toDate, string strLocID, string strSecID, string condiString, string orderSting, string strYearStartDt)
        {
            DataBase db = new DataBase();
            // Works like getAcGroupLedger but selects accounts by the caller's condiString instead
            // of a single parent id, and also returns AcSuperId so the caller can build the
            // hierarchy. Zero closing balances are filtered out by repeating the AcClBal call in
            // WHERE.
            string strSQL = "SELECT AccountGrp.Account As AcParentName,AccountGrp.AccountK As AcParentNameK,Account.Pfix,Account.AcParentId,Account.AcSuperId, " +
                            "Account.Account,Account.AccountK,Account.AcMastId,Account.Type,Account.Pname, " +
                            " ISNULL(" + Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + toDate + "','" + strYearStartDt + "','" + strLocID + "','" + strSecID + "' ),0) AS BAL ," +
                            " ISNULL(" + Settings.dbFuncPfix + "RecCount(Account.AcmastId,'" + toDate + "','" + strLocID + "','" + strSecID + "' ),0) AS RecNo " +
                            " FROM Account " + Settings.dbNoLockString +
                            " inner join AccountGrp " + Settings.dbNoLockString +
                            " ON Account.AcParentId = AccountGrp.AcMastId " +
                            " WHERE " + condiString +
                            " AND ISNULL(" + Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + toDate + "','" + strYearStartDt + "','" + strLocID + "','" + strSecID + "' ),0) <> 0 " +
                            " ORDER BY Account.Pname";

            DataSet dsGrpBal;
            using (IDbConnection connection = db.GetConnection())
            {
                dsGrpBal = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsGrpBal;
        }
        #endregion
        #region getGeneralLedger
        /// <summary>
        /// Overload function for Financial Year by passing opening balance
        /// </summary>
        public DataSet getGeneralLedger(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderString, bool includecash)
        {
            // Uses the current location's year start date as the opening-balance base.
            return getGeneralLedger(fromDate, toDate, strLocID, strSecID, condiString, orderString, includecash, Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// <para>Datted   :    7-Jul-07</para>
        /// <para>Purpose  :    Retrieve a given A/C Ledger's with Opening Bal</para>
        /// </summary> 
        public DataSet getGeneralLedger(string fromDate, string toDate, string strLocID, string strSecID, string condiString, string orderString, bool includecash, string strYrStartDt)
        {
            DataBase db = new DataBase();
            // TOTOPBAL computes, for each account matching condiString, the opening balance plus
            // the separate opening credit and debit totals, each from its own database function
            // and each defaulting to 0. condiString is also used in TOTDRCR, which joins AcSum to
            // Account, so it must be valid against Account alone.
            string strTotalOpBal = "(SELECT Account.AcMastId , Account.Account,Account.AccountK,Account.AcParentPrintOrder, Account.PrintOrder,Account.Pname , " +
                                    " ISNULL(" + Settings.dbFuncPfix + "AcOpBal(Account.AcmastId,'" + fromDate + "','" + strYrStartDt + "','" + strLocID + "','" + strSecID + "' ),0) AS OPBAL, " +
                                    " ISNULL(" + Settings.dbFuncPfix + "AcOpCr(Account.AcmastId,'" + fromDate + "','" + strYrStartDt + "','" + strLocID + "','" + strSecID + "' ),0) AS OPCR, " +
                                    " ISNULL(" + Settings.dbFuncPfix + "AcOpDr(Account.AcmastId,'" + fromDate + "','" + strYrStartDt + "','" + strLocID + "','" + strSecID + "' ),0) AS OPDr " +
                                    " FROM Account " + Settings.dbNoLockString + " WHERE " + condiString;
            // When cash is excluded, accounts whose AcActId equals '#ACACTCASH' are dropped. The
            // ISNULL keeps accounts with a NULL AcActId, which a plain != comparison would
            // discard.
            if (includecash == false)
            {
                strTotalOpBal = strTotalOpBal + " AND ISNULL(Account.AcActId,'') != '#ACACTCASH'";
            }
            // The subquery is closed only after the optional cash clause, so the clause lands
            // inside it.
            strTotalOpBal = strTotalOpBal + " ) as TOTOPBAL ";

            string strTotalDrCr = "(SELECT AcSum.ACMASTID,AcSum.Dt,MONTH(AcSum.Dt) as Dtm, isnull(SUM(AcSum.CR),0) AS CR, ISNULL(SUM(AcSum.DR),0) AS DR " +
                                    " FROM AcSum " + Settings.dbNoLockString + " INNER JOIN Account " + Settings.dbNoLockString +
                                    " ON AcSum.AcMastId = Account.AcMastId " +
                                    " WHERE " + condiString + 
                                    " AND AcSum.DT >='" + fromDate + "' AND AcSum.DT <= '" + toDate + "'";
            if (strLocID != "#ALL")
            {
                strTotalDrCr += " AND acsum.locid ='" + strLocID + "'";
            }

            if (strSecID != "#ALL")
            {
                strTotalDrCr += " AND acsum.SecId ='" + strSecID + "'";
            }

            strTotalDrCr = strTotalDrCr + 
                                    " GROUP BY acsum.AcmastId,AcSum.Dt,MONTH(AcSum.Dt) ) AS TOTDRCR ";

            // For accounts with no AcSum rows in the range, the outer select supplies fromDate as
            // the date, 0 for cr and dr, and MONTH(fromDate) as Dtm, so each such account still
            // yields one row. The WHERE then drops those rows when the opening balance is also 0.
            // Example: OPBAL 500 with no movements gives one row dated fromDate with cr 0 and dr
            // 0; OPBAL 0 with no movements gives nothing.
            string strSQL = "SELECT TOTOPBAL.AcMastId,TOTOPBAL.Account,TOTOPBAL.AccountK, TOTOPBAL.OPBAL,TOTOPBAL.OPDR,TOTOPBAL.OPCR, " +
                            "isnull(TOTDRCR.Dt,'" + fromDate + "') AS dt, isnull(TOTDRCR.cr,0) as cr,isnull(TOTDRCR.dr,0) as dr, " +
                            "isnull(TOTDRCR.Dtm,MONTH('" + fromDate + "')) AS Dtm " +
                            "from " + strTotalOpBal +
                            " LEFT OUTER JOIN " + strTotalDrCr +
                            " ON TOTOPBAL.AcMastId = TOTDRCR.AcMastId " +
                            " WHERE (TOTOPBAL.OPBAL<>0 OR isnull(TOTDRCR.cr,0) <> 0 OR isnull(TOTDRCR.dr,0)<>0) " +
                            " ORDER BY TOTOPBAL.Pname,TOTDRCR.DT ";

            DataSet dsAcLedger;
            using (IDbConnection connection = db.GetConnection())
            {
                dsAcLedger = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsAcLedger;
        }
        #endregion
        #region getOpBalByActId
        /// <summary>
        /// Overload function for Financial Year with opening balance
        /// </summary>
        public decimal getOpBalByActId(string strActId, string strDate, string strLocation, string strSubLocation)
        {
            // Uses the current location's year start date.
            return getOpBalByActId(strActId, strDate, strLocation, strSubLocation, Settings.locationInfo.yearStartDt);
        }

        /// <summary>
        /// Computes the opening balance of every live account (T = 0, R = 0) whose ACACTID equals
        /// strActId as of strDate, and returns their total as a decimal.
        /// </summary>
        public decimal getOpBalByActId(string strActId, string strDate, string strLocation, string strSubLocation, string strYrStartDt)
        {
            DataBase db = new DataBase();
            string strCondi = "'" + strDate + "','" + strYrStartDt + "','" + strLocation + "','" + strSubLocation + "'";
            string strSQL = "SELECT isnull(" + Settings.dbFuncPfix + "AcOpBal(account.acmastid," + strCondi + " ),0) as bal " +
                            " FROM Account " + Settings.dbNoLockString +
                            " WHERE Account.ACACTID = '" + strActId + "' AND Account.T = 0 AND Account.R = 0 ";


            DataSet dsAcBal;
            using (IDbConnection connection = db.GetConnection())
            {
                dsAcBal = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            // Compute adds up the nonzero bal values in memory. It returns DBNull when no row
            // qualifies, so a missing or all-zero result comes back as decimal.Zero. Example: rows
            // 100, -40 and 0 give 60.
            object objBal = dsAcBal.Tables[0].Compute("Sum(bal)", "bal <> 0");
            if (objBal != null && objBal != System.DBNull.Value)
            {
                return decimal.Parse(objBal.ToString());
            }

            return decimal.Zero;
        }
        #endregion
        #region getClBalByActId
        /// <summary>
        /// Overlaod function for Financial Year With Opening Balance
        /// </summary>
        public decimal getClBalByActId(string strActId, string strDate, string strLocation, string strSubLocation)
        {
            // Uses the current location's year start date.
            return getClBalByActId(strActId, strDate, strLocation, strSubLocation, Settings.locationInfo.yearStartDt);
        }

        /// <summary>
        /// Same as getOpBalByActId, but sums closing balances from AcClBal as of strDate instead of
        /// opening balances.
        /// </summary>
        public decimal getClBalByActId(string strActId, string strDate, string strLocation, string strSubLocation, string strYrStartDt)
        {
            DataBase db = new DataBase();
            string strCondi = "'" + strDate + "','" + strYrStartDt + "','" + strLocation + "','" + strSubLocation + "'";
            string strSQL = "SELECT isnull(" + Settings.dbFuncPfix + "AcClBal (account.acmastid," + strCondi + " ),0) as bal " +
                            " FROM Account " + Settings.dbNoLockString +
                            " WHERE Account.ACACTID = '" + strActId + "' AND Account.T = 0 AND Account.R = 0 ";


            DataSet dsAcBal;
            using (IDbConnection connection = db.GetConnection())
            {
                dsAcBal = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            // Nonzero balances are summed in memory; no qualifying row yields DBNull and therefore
            // a return value of 0.
            object objBal = dsAcBal.Tables[0].Compute("Sum(bal)", "bal <> 0");
            if (objBal != null && objBal != System.DBNull.Value)
            {
                return decimal.Parse(objBal.ToString());
            }

            return decimal.Zero;
        }
        #endregion
        #region getTranSactionSummary
        /// <summary>
        /// Produces one row per bill date. Voucher credits and debits are split into CR/DR when the
        /// line's description account has ACACTID '#ACACTCASH', and into AJCR/AJDR otherwise. Lines
        /// posted to an account that itself has that ACACTID are excluded. A line with no matching
        /// DescACMast makes the CASE see NULL and fall to ELSE, so it counts in the AJ columns.
        /// Example: a line with Cr 200 and a description account of '#ACACTCASH' adds 200 to CR and
        /// 0 to AJCR. The range is tested on Voucher.Dt, but rows are grouped by Billmast.Dt.
        /// </summary>
        public DataSet getTranSactionSummary(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {
            DataBase db = new DataBase();
            // The location and section ids are compared only with "#ALL"; null is not tested for.
            string strLSCondi = "1=1";
            // Location Matching Condition
            if (strLocation != "#ALL")
            {
                strLSCondi = strLSCondi + " AND voucher.LOCID ='" + strLocation + "'";
            }
            // SubLocation Matching Condition
            if (strSubLocation != "#ALL")
            {
                strLSCondi = strLSCondi + " AND voucher.SECID ='" + strSubLocation + "'";
            }

            string strSQL = "SELECT Billmast.DT, SUM(CASE DescACMast.ACACTID " +
                            " WHEN '#ACACTCASH' THEN voucher.Cr ELSE 0.00 END) as CR, " +
                            " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN 0.00 ELSE voucher.Cr END) as AJCR, " +
                            " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN voucher.Dr ELSE 0.00 END) as DR , " +
                            " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN 0.00 ELSE voucher.Dr END) as AJDR " +
                            " FROM Billmast " + Settings.dbNoLockString + " INNER JOIN voucher " + Settings.dbNoLockString +
                            " ON Billmast.BillmastId = Voucher.BillmastId " +
                            " INNER JOIN Account " + Settings.dbNoLockString +
                            " ON voucher.acmastid = Account.Acmastid and Account.R = 0  LEFT OUTER JOIN DescACMast " + Settings.dbNoLockString +
                            " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0 " +
                            " WHERE ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' AND " +
                            " Billmast.R = 0 AND Billmast.T = 0 AND voucher.R = 0 AND voucher.T = 0 AND " +
                            " Voucher.Dt >='" + fromDate + "' AND Voucher.Dt<='" + toDate + "' " +
                            " AND  " + strLSCondi + " GROUP BY Billmast.dt ORDER BY Billmast.Dt";

            DataSet dsDailyTran;
            using (IDbConnection connection = db.GetConnection())
            {
                dsDailyTran = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsDailyTran;
        }
        #endregion
        #region getAcDailyTransaction

        /// <summary>
        /// Applies the same cash/other split as getTranSactionSummary but groups per voucher
        /// account over the whole range instead of per date. The left join to accountgrp keeps
        /// accounts that have no group row. Results are sorted by the group's print order, then the
        /// account's.
        /// </summary>
        public DataSet getAcDailyTransaction(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {
            DataBase db = new DataBase();
            string strLSCondi = "1=1";
            // Location Matching Condition
            if (strLocation != "#ALL")
            {
                strLSCondi = strLSCondi + " AND voucher.LOCID ='" + strLocation + "'";
            }
            // SubLocation Matching Condition
            if (strSubLocation != "#ALL")
            {
                strLSCondi = strLSCondi + " AND voucher.SECID ='" + strSubLocation + "'";
            }

            // Both PRINTORDER columns are selected without aliases, so the caller must read them
            // by position rather than by name to tell them apart.
            string strSQL = " SELECT voucher.ACMASTID,Account.ACCOUNT,Account.PRINTORDER,accountgrp.PRINTORDER, SUM(CASE DescACMast.ACACTID " +
                            " WHEN '#ACACTCASH' THEN voucher.Cr ELSE 0.00 END) as CR"+
                            ", SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN 0.00 ELSE voucher.Cr END) as AJCR," +
                            " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN voucher.Dr ELSE 0.00 END) as DR , " +
                            " SUM(CASE DescACMast.ACACTID WHEN '#ACACTCASH' THEN 0.00 ELSE voucher.Dr END) as AJDR " +
                            " FROM voucher " + Settings.dbNoLockString +
                            " INNER JOIN Account " + Settings.dbNoLockString +
                            " ON voucher.acmastid = Account.Acmastid and Account.R = 0" +
                            " LEFT OUTER JOIN DescACMast " + Settings.dbNoLockString +
                            " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0" +
                            " LEFT JOIN accountgrp " + Settings.dbNoLockString +
                            " on Account.AcparentId = accountgrp.acmastid AND accountgrp.R = 0" +
                            " WHERE ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' " +
                            " AND voucher.R = 0 AND voucher.T = 0 AND " +
                            " Voucher.Dt >='" + fromDate + "' AND Voucher.Dt<='" + toDate + "' " +
                            " AND " + strLSCondi + " GROUP BY voucher.acmastId,Account.Account,accountgrp.printorder,Account.PrintOrder" +
                            " ORDER BY accountgrp.printorder,Account.PrintOrder";

            DataSet dsDailyTran;
            using (IDbConnection connection = db.GetConnection())
            {
                dsDailyTran = db.ExecuteDataset(connection, CommandType.Text, strSQL);
            }

            return dsDailyTran;
        }


        #endregion
        
    }

   
}
