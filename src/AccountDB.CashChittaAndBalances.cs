/*
 * Builds SQL text for cash-book reports, monthly ledger totals and opening and closing balances,
 * and runs each query through a fresh DataBase connection that is disposed once the DataSet or
 * scalar result has been read. Location and section arguments equal to "#ALL" mean no filter.
 * Other values, and dates, are quoted after EscapeSqlLiteral doubles their apostrophes. Condition
 * and order fragments from the caller are spliced into the text unchanged. Common.Settings
 * supplies the table-hint text, the database function prefix, the language code and the default
 * year-start date, which the shorter overloads pass on to their fuller versions.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Config = VPNConnectionService.ConfigVpnConnection;
using Common;

namespace DataAccess
{
    public partial class AccountDB
    {

        /// <summary>
        /// Returns one row per non-cash account and Dr/Cr side for the date range, with the number
        /// of distinct bills and the amounts split into cash and adjustment columns. DRCRTYPE is 1
        /// for lines with a positive Dr and 0 otherwise, and it is part of the grouping, so an
        /// account with both debit and credit lines yields two rows. Rows are ordered with DRCRTYPE
        /// 0 first, then by Pname.
        /// </summary>
        public System.Data.DataSet getDayBookForGalsaZa(string fromDate, string toDate, string locId, string secId, string condiString, string orderString)
        {
            string locString;
            // "1=1" keeps the WHERE clause valid when no filter applies. A real location replaces
            // it rather than extending it. For example, locId "L1" with secId "#ALL" gives
            // "Billmast.LocId ='L1'", and locId "#ALL" with secId "S1" gives "1=1 AND
            // Billmast.SecId ='S1'".
            locString = "1=1";
            if (!(locId == "#ALL"))
            {
                locString = "Billmast.LocId ='" + EscapeSqlLiteral(locId) + "'";
            }
            if (!(secId == "#ALL"))
            {
                locString = locString + " AND Billmast.SecId ='" + EscapeSqlLiteral(secId) + "'";
            }
            // Settings text is inserted after the Account and DescACMast table names, while
            // Billmast carries a literal (NOLOCK) in the query itself.
            string dbNoLockString = Common.Settings.dbNoLockString ;

            // A line whose description account has ACACTID '#ACACTCASH' adds to DR or CR, and
            // every other line adds to AJDR or AJCR. When the LEFT JOIN to DescACMast finds no
            // match, the CASE value is NULL, no WHEN matches, and the amount lands in the
            // adjustment columns. The WHERE test on ISNULL(ACCOUNT.ACACTID,'') drops the cash
            // account's own lines but keeps lines with no Account match. HAVING keeps only groups
            // whose four totals add up to more than zero.
            string strSQL = "SELECT COUNT(DISTINCT BILLMAST.BILLMASTID) AS TOTVCH,  Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname,  " +
                "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS DR, " +
                "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) AS AJDR, " +
                "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CR, " +
                "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) AS AJCR,  " +
                "CASE WHEN Voucher.Dr >0 THEN 1 ELSE 0 END AS DRCRTYPE  " +
                "FROM Billmast (NOLOCK) INNER JOIN voucher ON  Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0  " +
                "LEFT OUTER JOIN Account " + dbNoLockString + " ON voucher.AcMastId = Account.AcMastId AND Account.R = 0  " +
                "LEFT OUTER JOIN DescACMast " + dbNoLockString + " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0 " +
                "WHERE Billmast.R = 0 AND Billmast.T = 0  AND Voucher.Dt >='" + EscapeSqlLiteral(fromDate) + "' AND Voucher.Dt<='" + EscapeSqlLiteral(toDate) + "' " +
                "AND ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' AND " + locString + " " +
                "GROUP BY voucher.AcMastId, Account.Account,Account.AccountK,Account.PrintOrder,Account.Pname, " +
                "CASE WHEN Voucher.Dr >0 THEN 1 ELSE 0 END " +
                "HAVING SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) + " +
                " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) + " +
                " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) + " +
                " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) >0 " +
                " ORDER BY DRCRTYPE," + "Account.Pname" + "";

            System.Data.DataSet ds;
            DataBase db = new DataBase();

            // The connection is disposed when the block ends. The DataSet returned by
            // ExecuteDataset holds its rows in memory, so it stays usable after that.
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
            return ds;
        }
        /// <summary>
        /// Same totals as getDayBookForGalsaZa, but without DRCRTYPE in the select list or the
        /// grouping. Each account therefore gives a single row that combines its debit and credit
        /// lines, ordered only by Pname.
        /// </summary>
        public System.Data.DataSet getDayBookForGalsaZa1(string fromDate, string toDate, string locId, string secId, string condiString, string orderString)
        {

            string locString;
            locString = "1=1";
            if (!(locId == "#ALL"))
            {
                locString = "Billmast.LocId ='" + EscapeSqlLiteral(locId) + "'";
            }
            if (!(secId == "#ALL"))
            {
                locString = locString + " AND Billmast.SecId ='" + EscapeSqlLiteral(secId) + "'";
            }
            string dbNoLockString = Common.Settings.dbNoLockString ;

            // The select list and GROUP BY must stay in step: every non-aggregated column listed
            // here also appears in the GROUP BY below.
            string strSQL = "SELECT COUNT(DISTINCT BILLMAST.BILLMASTID) AS TOTVCH,  Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname,  " +
                "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS DR, " +
                "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) AS AJDR, " +
                "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CR, " +
                "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) AS AJCR  " +
                "FROM Billmast (NOLOCK) INNER JOIN voucher ON  Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0  " +
                "LEFT OUTER JOIN Account " + dbNoLockString + " ON voucher.AcMastId = Account.AcMastId AND Account.R = 0  " +
                "LEFT OUTER JOIN DescACMast " + dbNoLockString + " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0 " +
                "WHERE Billmast.R = 0 AND Billmast.T = 0  AND Voucher.Dt >='" + EscapeSqlLiteral(fromDate) + "' AND Voucher.Dt<='" + EscapeSqlLiteral(toDate) + "' " +
                "AND ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' AND " + locString + " " +
                "GROUP BY voucher.AcMastId, Account.Account,Account.AccountK,Account.PrintOrder,Account.Pname " +
                "HAVING SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) + " +
                " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) + " +
                " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) + " +
                " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) >0 " +
                " ORDER BY " + "Account.Pname" + "";

            System.Data.DataSet ds;
            DataBase db = new DataBase();

            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
            return ds;
        }

        /// <summary>
        /// Lists the lines posted to the cash account, found through an inner join on
        /// Account.AcActId '#ACACTCASH', with bill, user, narration and sub-account details. When
        /// isBilltypewiseSum is 1, bill types flagged issumchitta = 1 are not listed line by line.
        /// Instead they are collapsed into one total row per date, bill type, location, section and
        /// Abrv, which is appended to the detail rows.
        /// </summary>
        public System.Data.DataSet getCashChittaSummerised(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString,int isBilltypewiseSum)
        {

            string dbNoLockString = Common.Settings.dbNoLockString ;
            string strLocCondi;
            // This filter is built once and used in both halves of the UNION below, so both halves
            // see the same location, section and caller condition.
            strLocCondi = "1=1";
            if (!(strLocation == "#ALL"))
            {
                strLocCondi = strLocCondi + " AND BILLMAST.LOCID ='" + EscapeSqlLiteral(strLocation) + "'";
            }
            if (!(strSubLocation == "#ALL"))
            {
                strLocCondi = strLocCondi + " AND BILLMAST.SECID ='" + EscapeSqlLiteral(strSubLocation) + "'";
            }
            // condiString is appended unchanged and sits inside a WHERE that joins Billmast,
            // voucher and the other tables. Column names in it must resolve in both queries of the
            // union when isBilltypewiseSum is 1, and the summary half joins only Billmast,
            // voucher, VoucherBillType, Account and Nomast.
            if (!(condiString == null) && condiString != string.Empty)
            {
                strLocCondi = strLocCondi + " AND " + condiString;
            }

            System.Data.DataSet ds;
            DataBase db = new DataBase();
            string strSQL ;

            // NAME and PARITCULARS use the description account's name when the bill has no
            // sub-account. Otherwise they use AcSub.ACCOUNT for type 2 and AcSub.NAME for any
            // other type. The K columns take local-language text from ACMASTK, filtered on the
            // configured language. AID and UCID feed the two APPUSER joins that supply the
            // print-order columns.
            strSQL = "SELECT Billmast.TNO, Billmast.BILLMASTID, Billmast.DT, Billmast.BILLNO, Billmast.LOCID, Billmast.RefNo,Billmast.SECID, Billmast.VCTYPESUBID, Billmast.VCTYPEID,  " +
                " Billmast.AP, Billmast.AID,Billmast.UID, Billmast.UN, Billmast.UC,Billmast.UCID, Billmast.MID,Billmast.Vcno, voucher.AcMastId,  " +
                " voucher.ACHEADID,  voucher.ACSUBID, voucher.DR, voucher.CR, voucher.REMARK, VoucherBillType.name as VCSUBNAME,VoucherBillType.pfix AS VCPFIX,  " +
                " AcSub.ACCOUNT AS ACNO,AcSub.Pfix AS SubNoPfix,AcSub.Pzero As SubPzero,AcSub.Vcno AS SubVcno, AcSub.Sfix As SubSfix,AcSub.ShortAc,    " +
                " CASE WHEN BILLMAST.ACSUBID IS NULL THEN ISNULL(DescACMast.ACCOUNT,'') ELSE ISNULL((CASE WHEN ACSUB.TYPE=2 THEN ACSUB.ACCOUNT ELSE ACSUB.NAME END),'') END  + ' ' + VOUCHER.REMARK AS NAME , " +
                " CASE WHEN BILLMAST.ACSUBID IS NULL THEN LTRIM(ISNULL(DescACMast.ACCOUNT,'')) ELSE LTRIM(ISNULL((CASE WHEN ACSUB.TYPE=2 THEN ACSUB.ACCOUNT ELSE ACSUB.NAME END),'')) END + ' ' + VOUCHER.REMARK AS PARITCULARS,   " +
                " CASE WHEN BILLMAST.ACSUBID IS NULL THEN ISNULL(DescACMast.ACCOUNTK,'') ELSE ISNULL((CASE WHEN ACSUB.TYPE=2 THEN ACSUB.ACPARENTNAMEK ELSE ACMASTK.NAMEK END),'') END AS NAMEK , " +
                " CASE WHEN BILLMAST.ACSUBID IS NULL THEN LTRIM(ISNULL(DescACMast.ACCOUNTK,'')) ELSE LTRIM(ISNULL((CASE WHEN ACSUB.TYPE=2 THEN ACSUB.ACPARENTNAMEK ELSE ACMASTK.NAMEK END),'')) END AS PARITCULARSK,   " +
                " Narration.NARRATION,AcParent.Pfix as ACPFIX,Nomast.Abrv,APPUSER.PrintOrder AS APPrintOrder,UCAppUser.PrintOrder AS UCPrintOrder  FROM Billmast   " + dbNoLockString + "  " +
                " INNER JOIN voucher " + dbNoLockString + " ON Billmast.BillmastId = voucher.BillMastId AND voucher.R = 0  " +
                " INNER JOIN APPUSER " + dbNoLockString + " ON Billmast.AID = APPUSER.APPUSERid  " +
                " LEFT JOIN APPUSER AS UCAppUser " + dbNoLockString + " ON Billmast.UCID = UCAPPUSER.APPUSERID  " +
                " LEFT JOIN Narration " + dbNoLockString + " ON  Billmast.BillmastId = Narration.billmastid AND Narration.R = 0   " +
                " LEFT JOIN AcSub " + dbNoLockString + " ON Billmast.AcSubId = AcSub.Acmastid  " +
                " LEFT JOIN ACMASTK " + dbNoLockString + " ON AcSub.AcmastId = AcmastK.AcmastId AND AcmastK.R = 0 AND AcmastK.Lang ='" + Common.Settings.generalSetting.lang  + "' " +
                " Left join DescACMast " + dbNoLockString + " On Voucher.DescAcMastId = DescACMast.acmastid  " +
                " LEFT JOIN AcParent " + dbNoLockString + " ON AcSub.AcParentId = Acparent.AcmastId  " +
                " INNER JOIN VoucherBillType " + dbNoLockString + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0  " +
                " INNER JOIN Account " + dbNoLockString + " ON voucher.AcMastId = Account.AcMastId AND " +
                " Account.R = 0 AND Account.AcActId = '#ACACTCASH'   " +
                " INNER JOIN Nomast " + dbNoLockString + " ON Billmast.NomastId = Nomast.NomastId   " +
                " WHERE " + strLocCondi + " AND Billmast.R = 0 AND Billmast.T = 0 AND  Voucher.Dt >='" + EscapeSqlLiteral(fromDate) + "' AND Voucher.Dt<='" + EscapeSqlLiteral(toDate) + "'";


            // ORDER BY is added only in the plain case, because an ORDER BY here would sit inside
            // the first branch of the UNION ALL built below. The sorted case is handled at the end
            // by wrapping the whole union instead.
            if (isBilltypewiseSum == 1)
            { strSQL = strSQL + " AND VoucherBillType.issumchitta = 0"; }
            else
            {
                strSQL = strSQL + " ORDER BY " + orderString;
            }

            if (isBilltypewiseSum == 1)
            {
                // UNION ALL matches columns by position. This select must therefore list the same
                // number of columns, in the same order and with compatible types, as the detail
                // select above. Blank strings and zeros fill the columns that have no meaning for
                // a total row. 'XX' as TNO and 'AS PER DETAILS' as PARITCULARS mark these rows for
                // the report.
                strSQL = strSQL + " UNION ALL " +
                    " SELECT 'XX' as tno, '' AS BILLMASTID, Billmast.DT, '' AS BILLNO, Billmast.LOCID, '' AS RefNo,Billmast.SECID, Billmast.VCTYPESUBID,'' AS VCTYPEID,  " +
                    " '' AS AP, '' AS AID, '' AS UID, '' AS UN, '' AS UC,'' AS UCID, '' AS MID,0 as vcno,'' AS AcmastId,  " +
                    " '' AS ACHEADID, '' AS ACSUBID, SUM(voucher.DR) AS DR, SUM(voucher.CR) AS CR, '' AS REMARK, '' AS VCSUBNAME,'' AS VCPFIX,  " +
                    " '' AS ACNO,'' AS SubNoPfix,'' As SubPzero,0 SubVcno, '' As SubSfix,'' AS ShortAc, '' AS NAME , " +
                    " 'AS PER DETAILS' AS PARITCULARS, '' AS NAMEK , '' AS PARITCULARSK,   " +
                    " '' AS NARRATION,'' AS ACPFIX, Nomast.Abrv , '' AS APPrintOrder,'' AS UCPrintOrder  FROM Billmast   " + dbNoLockString + "  " +
                    " INNER JOIN voucher " + dbNoLockString + " ON Billmast.BillmastId = voucher.BillMastId AND voucher.R = 0  " +
                    " INNER JOIN VoucherBillType " + dbNoLockString + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0  " +
                    " INNER JOIN Account " + dbNoLockString + " ON voucher.AcMastId = Account.AcMastId AND " +
                    " Account.R = 0 AND Account.AcActId = '#ACACTCASH'   " +
                    " INNER JOIN Nomast  WITH (NOLOCK) ON Billmast.NomastId = Nomast.NomastId  " +
                    " WHERE " + strLocCondi + " AND Billmast.R = 0 AND Billmast.T = 0 AND  Voucher.Dt >='" + EscapeSqlLiteral(fromDate) + "' AND Voucher.Dt<='" + EscapeSqlLiteral(toDate) + "' " +
                    " AND VoucherBillType.issumchitta = 1" +
                    " GROUP BY Billmast.Dt, Billmast.VCTYPESUBID,Billmast.LOCID,Billmast.SECID,Nomast.Abrv";

                // Outside the union only the result's column aliases exist, so the caller's
                // table-qualified order is mapped to an alias. For example, "AppUser.PrintOrder"
                // becomes "APPUSER.PRINTORDER" in upper case, which contains ".PRINTORDER", so
                // APPrintOrder is used. "Billmast.Vcno" maps to "VCPFIX,VCNO", and anything else
                // sorts by TNO. orderString must not be null in this branch because ToUpper is
                // called on it.
                if (orderString.ToUpper().Contains(".PRINTORDER"))
                { orderString = "APPrintOrder"; }
                else if (orderString.ToUpper().Contains(".VCNO"))
                { orderString = "VCPFIX,VCNO"; }
                else
                { orderString = "TNO"; }

                // Wrapping the union in a derived table lets one ORDER BY sort the detail rows and
                // the total rows together.
                strSQL = "SELECT * FROM (" + strSQL + ") AS QryTbl ORDER BY " + orderString;

            }


            string lstrSQLSTRING = strSQL;

            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, lstrSQLSTRING);
            }
            return ds;

        }
        /// <summary>
        /// Detail form only. A flag of 0 lists every bill type line by line and applies orderString
        /// directly.
        /// </summary>
        public System.Data.DataSet getCashChittaSummerised(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {

            return getCashChittaSummerised(fromDate, toDate, strLocation, strSubLocation, condiString, orderString, 0);
                        

        }

        /// <summary>
        /// Lists the counter lines of cash entries, that is, voucher lines whose description
        /// account is a '#ACACTCASH' account, with their ledger account, sub-account and bill
        /// details. Amounts are summed per bill and ledger account, and sub-account detail is kept
        /// only when the bill's ShrinkType is not 1.
        /// </summary>
        public System.Data.DataSet getCashChittaDetail(string fromDate, string toDate, string strLocation, string strSubLocation, string condiString, string orderString)
        {
            DataBase db = new DataBase();
            System.Data.DataSet ds;
            string dbNoLockString = Common.Settings.dbNoLockString ;
            
            string strLocCondi ;
            strLocCondi = "1=1";
            // Location and section conditions are appended to "1=1". Both may apply together, for
            // example "1=1 AND BILLMAST.LOCID ='L1' AND BILLMAST.SECID ='S1'".
            if (!(strLocation == "#ALL"))
            {
                strLocCondi = strLocCondi + " AND BILLMAST.LOCID ='" + EscapeSqlLiteral(strLocation) + "'";
            }
            if (!(strSubLocation == "#ALL"))
            {
                strLocCondi = strLocCondi + " AND BILLMAST.SECID ='" + EscapeSqlLiteral(strSubLocation) + "'";
            }
            if (!(condiString == null) && condiString != string.Empty)
            {
                strLocCondi = strLocCondi + " AND " + condiString;
            }

            // For a bill with ShrinkType 1, remark and sub-account columns become '' or 0. Those
            // CASE expressions are also GROUP BY keys, so all its lines to one ledger merge. For
            // example, Dr lines of 100, 50 and 25 against three sub-accounts give one row with DR
            // 175. The cash-exclusion test sits in the ON clause of a LEFT JOIN, so a line on a
            // cash ledger keeps its row with blank Account columns rather than being dropped.
            // AppUser joins on UID here.
            string strSQL = "SELECT Billmast.BillmastId, Billmast.Dt, Billmast.BILLNO,Billmast.ShrinkType,Billmast.MId, Billmast.TNo,Billmast.Pfix,Billmast.VcNo,Billmast.Sfix,Billmast.UID,Billmast.UN,Billmast.AP,Billmast.UC,AppUser.PrintOrder,  " +
            "sum(voucher.Dr) as DR,sum(voucher.Cr) as CR, CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE voucher.Remark end AS REMARKS, CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.ACCOUNT end AS ACNO, CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.ShortAc end AS ShortAc,  " +
            "CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Pfix end AS SubPfix, CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Pzero end AS SubPzero,  " +
            "CASE WHEN Billmast.ShrinkType=1 THEN 0 ELSE AcSub.Vcno end AS SubVcno, CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Sfix end AS SubSfix,  " +
            "CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.NAME end AS NAME, CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcMastK.NAMEK end AS NAMEK, CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE Achead.Pfix end AS ACPFIX,  " +
            "Voucher.AcmastId,VoucherBillType.pfix AS VCPFIX,Narration.NARRATION,  Account.ACCOUNT,Account.AccountK,Account.ACCOUNT AS PARITCULARS,Account.AccountK AS PARITCULARSK,  Account.Pname , Nomast.Abrv FROM Billmast " + dbNoLockString + " " +
            "INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId AND voucher.R = 0  " +
            "INNER JOIN AppUser ON Billmast.UID = AppUser.AppUserId  " +
            "LEFT JOIN Narration " + dbNoLockString + " ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0 " +
            "LEFT JOIN Account " + dbNoLockString + " ON Voucher.AcmastId = Account.AcmastId AND Account.R = 0 AND ISNULL(Account.AcActId,'') != '#ACACTCASH' " +
            "LEFT JOIN AcHead " + dbNoLockString + " ON Voucher.AcheadId = Achead.acmastId AND Achead.R = 0  " +
            "LEFT JOIN AcSub " + dbNoLockString + " ON Voucher.AcSubId = AcSub.AcmastId AND AcSub.R = 0 " +
            "LEFT JOIN AcmastK " + dbNoLockString + " ON AcSub.AcmastId = AcmastK.AcmastId AND Acmastk.R = 0 AND Acmastk.Lang ='" + Common.Settings.generalSetting.lang  + "'  " +
            "INNER JOIN DescACMast " + dbNoLockString + " ON Voucher.DescAcMastId = DescACMast.AcmastId AND DescACMast.R=0 AND DescACMast.AcActId = '#ACACTCASH' " +
            "INNER JOIN VoucherBillType " + dbNoLockString + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 " +
            "INNER JOIN Nomast " + dbNoLockString + " ON Billmast.NomastId = Nomast.NomastId AND Nomast.R = 0 " +
            "WHERE Billmast.R = 0 AND Billmast.T =  0 AND " + strLocCondi + " AND Voucher.Dt >='" + EscapeSqlLiteral(fromDate) + "' AND Voucher.Dt<='" + EscapeSqlLiteral(toDate) + "' " +
            "GROUP BY Billmast.BillmastId,Voucher.AcmastId,Billmast.ShrinkType, " +
            "Billmast.Dt,Billmast.BillNo,Billmast.MId, " +
            "Billmast.TNo,Billmast.Pfix,Billmast.VcNo,Billmast.Sfix,Billmast.UID,AppUser.PrintOrder, " +
            "CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE voucher.Remark end, " +
            " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.ACCOUNT end , " +
            " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.ShortAc end , " +
            "CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Pfix end , CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Pzero end , " +
            "CASE WHEN Billmast.ShrinkType=1 THEN 0 ELSE AcSub.Vcno end , CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.Sfix end , " +
            "CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcSub.NAME end  , " +
            " CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE AcMastK.NAMEK end , CASE WHEN Billmast.ShrinkType=1 THEN '' ELSE Achead.Pfix end , " +
            " VoucherBillType.pfix, Narration.NARRATION,Billmast.AP,Billmast.Un,Billmast.Uc,Account.Account,Account.AccountK,Account.Pname,Nomast.Abrv " +
            " ORDER BY " + orderString;


            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSQL);
            }
            return ds;
        }

        /// <summary>
        /// Returns each account matching condiString with its opening balance at fromDate, followed
        /// by its Dr and Cr totals per calendar month up to toDate. Values reach the query as named
        /// parameters rather than quoted text.
        /// </summary>
        public System.Data.DataSet getLedgerMonth(string fromDate, string toDate, string location,string subLocation,string condiString, string orderString)
        {               
            DataBase db = new DataBase();
            // Opening balance for every account that matches condiString, computed by the database
            // function AcOpBal from the from date, the year start, location and section. A NULL
            // result is reported as 0.
            string strTotalOpBal = "(SELECT Account.AcMastId, Account.Account, Account.AccountK, Account.Pname, " +
                                    " ISNULL(" + Settings.dbFuncPfix + "AcOpBal(Account.AcmastId, @fromDate, @yearStartDt, @locId, @secId),0) AS OPBAL " +
                                    " FROM Account " + Settings.dbNoLockString + " WHERE " + condiString + " ) AS TOTOPBAL ";

            // condiString is used again here, where both AcSum and Account are in scope, so it
            // must be valid in both subqueries. AcSum rows are grouped by account, year and month,
            // so each account gets one row per month that has movements.
            string strTotalDrCr = "(SELECT AcSum.AcMastId, YEAR(AcSum.Dt) AS YR, MONTH(AcSum.Dt) AS MN, ISNULL(SUM(AcSum.DR),0) AS DR, ISNULL(SUM(AcSum.CR),0) AS CR " +
                                    " FROM AcSum " + Settings.dbNoLockString + " INNER JOIN Account " + Settings.dbNoLockString +
                                    " ON AcSum.AcMastId = Account.AcMastId " +
                                    " WHERE " + condiString + " AND AcSum.Dt >= @fromDate AND AcSum.Dt <= @toDate";
            // The AcSum filters are added only for a real location or section, yet @locId and
            // @secId are always bound and passed to AcOpBal. A "#ALL" argument therefore reaches
            // that function as the literal "#ALL".
            if (location != "#ALL")
            {
                strTotalDrCr += " AND AcSum.LocId = @locId";
            }
            if (subLocation != "#ALL")
            {
                strTotalDrCr += " AND AcSum.SecId = @secId";
            }
            strTotalDrCr += " GROUP BY AcSum.AcMastId, YEAR(AcSum.Dt), MONTH(AcSum.Dt) ) AS TOTDRCR ";

            // The LEFT OUTER JOIN keeps accounts with no movements in range: they appear once,
            // with null YR and MN and with DR and CR set to 0 by ISNULL. An account with movements
            // in three months appears three times, each row repeating the same OPBAL.
            string strSQL = "SELECT TOTOPBAL.AcMastId, TOTOPBAL.Account, TOTOPBAL.AccountK, TOTOPBAL.OPBAL, " +
                            " TOTDRCR.YR, TOTDRCR.MN, ISNULL(TOTDRCR.DR,0) AS DR, ISNULL(TOTDRCR.CR,0) AS CR " +
                            " FROM " + strTotalOpBal +
                            " LEFT OUTER JOIN " + strTotalDrCr +
                            " ON TOTOPBAL.AcMastId = TOTDRCR.AcMastId " +
                            " ORDER BY " + orderString;

            // Dates and ids are bound as DbType.String, so the database converts the text when it
            // compares it with AcSum.Dt.
            DbCommand cmd = db.getSqlStringCommand(strSQL);
            db.addInParameter(cmd, "@fromDate", DbType.String, fromDate);
            db.addInParameter(cmd, "@toDate", DbType.String, toDate);
            db.addInParameter(cmd, "@yearStartDt", DbType.String, Settings.locationInfo.yearStartDt);
            db.addInParameter(cmd, "@locId", DbType.String, location);
            db.addInParameter(cmd, "@secId", DbType.String, subLocation);

            System.Data.DataSet ds = new DataSet() ;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, cmd);
            }
            return ds;

        }

        /// <summary>
        /// Uses the current location's year-start date from Settings.
        /// </summary>
        public decimal getOpbal(string strAcmastId, string strOpDate, string strLocId, string strSecId)
        {
            return getOpbal(strAcmastId, strOpDate, strLocId, strSecId, Common.Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Reads a single opening balance by evaluating AcOpBal against the ACCOUNT row with this
        /// id and T = 0.
        /// </summary>
        public decimal getOpbal(string strAcmastId, string strOpDate, string strLocId, string strSecId,string strYearStartDt)
        {

            DataBase db = new DataBase();
            object dblcount;
            string strSQL;


            // The id is escaped and quoted twice, once as the function argument and once in the
            // WHERE clause that picks the single ACCOUNT row.
            strSQL = "SELECT ISNULL(" + Common.Settings.dbFuncPfix + "AcOpBal('" + EscapeSqlLiteral(strAcmastId) + "','" + EscapeSqlLiteral(strOpDate) + "','" + EscapeSqlLiteral(strYearStartDt) + "','" + EscapeSqlLiteral(strLocId) + "','" + EscapeSqlLiteral(strSecId) + "'),0) AS OPBAL" +
               " FROM ACCOUNT " + Common.Settings.dbNoLockString + " " +
                    " WHERE ACCOUNT.T = 0 AND ACCOUNT.ACMASTID ='" + EscapeSqlLiteral(strAcmastId) + "'";

            using (IDbConnection cn = db.GetConnection())
            {
                dblcount = db.ExecuteScalar(cn, CommandType.Text, strSQL);

            }
            // A null result from ExecuteScalar gives zero. A non-null value is turned back into a
            // decimal by parsing its string form.
            if (!(dblcount == null))
            {
                return Decimal.Parse(dblcount.ToString()) ;
            }
            else
            { return Decimal.Zero; }

        }

        /// <summary>
        /// Uses the current location's year-start date from Settings.
        /// </summary>
        public decimal getClbal(string strAcmastId, string strClDate, string strLocId, string strSecId)
        {
            return getClbal(strAcmastId, strClDate, strLocId, strSecId, Common.Settings.locationInfo.yearStartDt);
        }

        /// <summary>
        /// Same pattern as getOpbal, but calls AcClBal to get the closing balance at strClDate.
        /// </summary>
        public decimal getClbal(string strAcmastId, string strClDate, string strLocId, string strSecId, string strYrStartDt)
        {

            DataBase db = new DataBase();
            object dblcount;
            string strSQL;

            strSQL = "SELECT ISNULL(" + Common.Settings.dbFuncPfix + "AcClBal('" + EscapeSqlLiteral(strAcmastId) + "','" + EscapeSqlLiteral(strClDate) + "','" + EscapeSqlLiteral(strYrStartDt) + "','" + EscapeSqlLiteral(strLocId) + "','" + EscapeSqlLiteral(strSecId) + "'),0) AS CLBAL" +
                " FROM ACCOUNT " + Common.Settings.dbNoLockString + " " +
                 " WHERE ACCOUNT.T = 0 AND ACCOUNT.ACMASTID ='" + EscapeSqlLiteral(strAcmastId) + "'";

            using (IDbConnection cn = db.GetConnection())
            {
                dblcount = db.ExecuteScalar(cn, CommandType.Text, strSQL);

            }
            if (!(dblcount == null))
            {
                return Decimal.Parse(dblcount.ToString()) ;
            }
            else
            { return Decimal.Zero; }

        }

        public System.Data.DataSet getClbalList(string filterCondiString, string strClDate, string strLocId, string strSecId)
        {
            return getClbalList(filterCondiString, strClDate, strLocId, strSecId, Common.Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Returns one row per account with T = 0 that matches filterCondiString, with AMOUNT taken
        /// from AcClBal at strClDate (0 when the function returns NULL), ordered by Pname.
        /// </summary>
        public System.Data.DataSet getClbalList(string filterCondiString, string strClDate, string strLocId, string strSecId,string strYrstartDt)
        {
            string strSQL = "SELECT  AcMastId, Account, AcParentId, Accountk, AcparentName, AcparentNameK, " +
                " ISNULL(" + Common.Settings.dbFuncPfix + "AcClBal(Account.AcmastId,'" + EscapeSqlLiteral(strClDate) + "','" + EscapeSqlLiteral(strYrstartDt) + "','" + EscapeSqlLiteral(strLocId) + "','" + EscapeSqlLiteral(strSecId) + "'),0) AS AMOUNT" +
                " FROM Account " + Common.Settings.dbNoLockString + " " +
                 " WHERE T= 0 AND " + filterCondiString + " " +
                 " ORDER BY Pname";

            System.Data.DataSet ds;
            DataBase db = new DataBase();

            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSQL);

            }
            return ds;
        }

        /// <summary>
        /// Totals AcSubSum.bal over every sub-account that matches the caller's condition and date
        /// condition, returning a single decimal.
        /// </summary>
        public decimal getLinkedAcOpClBalance(string paraCondiString, string paraDtCondiString, string paraLocID, string paraSecID)
        {
            string locString;
            locString = "1=1";
            // A null location or section adds no filter, exactly as "#ALL" does.
            if (!(paraLocID == null) && paraLocID != "#ALL")
            {
                locString = locString + " AND AcSubSum.LocId = '" + EscapeSqlLiteral(paraLocID) + "'";
            }
            if (!(paraSecID == null) && paraSecID != "#ALL")
            {
                locString = locString + " AND AcSubSum.SecId = '" + EscapeSqlLiteral(paraSecID) + "'";
            }

            // The GROUP BY returns one balance row per ledger, head and sub-account combination
            // rather than one grand total, so the final sum is taken in the client below.
            string strSQL1 = "SELECT SUM(AcSubSum.bal) As Bal FROM AcSubSum " + Common.Settings.dbNoLockString + " " +
           " WHERE " + paraCondiString + " AND " + paraDtCondiString + " AND " + locString + " GROUP BY AcSubSum.AcMastId,AcSubSum.AcHeadId, AcSubSum.AcSubId ";
            System.Data.DataSet ds1;

            DataBase db = new DataBase();
            object ds;

            using (IDbConnection cn = db.GetConnection())
            {
                ds1 = db.ExecuteDataset(cn, CommandType.Text, strSQL1);
            }
            // DataTable.Compute adds the per-sub-account rows together. With no rows, or only NULL
            // balances, it returns DBNull and the method returns zero.
            ds = ds1.Tables[0].Compute("SUM(Bal)", "1=1");
            if (!(ds == null) && ds != DBNull.Value)
            { return Decimal.Parse(ds.ToString()); }
            else { return Decimal.Zero; }

        }

        /// <summary>
        /// Uses the current location's year-start date from Settings.
        /// </summary>
        public System.Data.DataSet getLinkedAcBalance(string condiString, string strMastCondiString, string date, string locID, string secID, string orderString)
        {
            return getLinkedAcBalance(condiString, strMastCondiString, date, locID, secID, orderString,Common.Settings.locationInfo.yearStartDt);
        }

            /// <summary>
            /// Returns one row per sub-account found in AcSubSum under condiString. Each row holds
            /// its summed Dr and Cr, its closing balance from LinkedSubAcClBal at the given date,
            /// and its name and address details from AcSubAll and AcSubK. The order is fixed by
            /// branch prefix, prefix, number and suffix.
            /// </summary>
            public System.Data.DataSet getLinkedAcBalance(string condiString, string strMastCondiString, string date, string locID, string secID, string orderString,string strYearStartDt)
        {          
                       
            DataBase db = new DataBase() ;
            
            string locString;
            locString = "1=1";
            // Null location or section means no filter. For the LinkedSubAcClBal arguments,
            // though, EscapeSqlLiteral returns null, and C# concatenation turns that null into an
            // empty string. The function therefore receives '' in that case.
            if (!(locID == null) && locID != "#ALL")
            {
                locString = locString + " AND AcSubSum.LocId = '" + EscapeSqlLiteral(locID) + "'";
            }
            if (!(secID == null) && secID != "#ALL")
            {
                locString = locString + " AND AcSubSum.SecId = '" + EscapeSqlLiteral(secID) + "'";
            }
            // Lower-casing comes before Replace because Replace is case-sensitive. This lets a
            // condition written against Voucher run on AcSubSum. For example, "Voucher.AcHeadId IS
            // NOT NULL" becomes "acsubsum.acheadid is not null".
            condiString = condiString.ToLower();
            condiString = condiString.Replace("voucher", "acsubsum");

            // The grouped subquery is aliased LinkedLedgBalance, and the outer select and join
            // refer to it by that name.
            string strSQL1 = "(SELECT AcSubSum.AcMastId, AcSubSum.AcHeadId, AcSubSum.AcSubId, " +
            " SUM(AcSubSum.Dr) As Dr,SUM(AcSubSum.Cr) As Cr," +
            " ISNULL(" + Common.Settings.dbFuncPfix + "LinkedSubAcClBal(AcSubSum.AcmastId, AcSubSum.AcHeadId,AcSubSum.AcSubId ,'" + EscapeSqlLiteral(date) + "','" + EscapeSqlLiteral(strYearStartDt) + "','" + EscapeSqlLiteral(locID) + "','" + EscapeSqlLiteral(secID) + "'),0) AS BAL" +
            " FROM AcSubSum " + Common.Settings.dbNoLockString + " " +
            " WHERE " + condiString + " AND " + locString + " GROUP BY AcSubSum.AcMastId,AcSubSum.AcHeadId, AcSubSum.AcSubId) AS LinkedLedgBalance";

            // strMastCondiString is applied after the joins, so it can refer to AcSubAll columns.
            // The AcSubK match accepts rows in the configured language whose PartyLang is either
            // null or that same language.
            string strSQLSTRING = "SELECT LinkedLedgBalance.AcMastId,LinkedLedgBalance.AcHeadId, LinkedLedgBalance.AcSubId, " +
                "ISNULL(LinkedLedgBalance.Dr,0) AS Dr,ISNULL(LinkedLedgBalance.Cr,0) As Cr, ISNULL(LinkedLedgBalance.Bal,0) AS Bal, " +
                "AcSubAll.Account, AcSubAll.Pfix, AcSubAll.Pzero, AcSubAll.Vcno, AcSubAll.Sfix,AcSubAll.ShortAc,AcSubAll.PartyMastId, " +
                "AcSubAll.salute, AcSubAll.Name, AcSubAll.Prelation, AcSubAll.Pname,AcSubAll.DoorNo, " +
                "AcSubAll.Add1, AcSubAll.Add2, AcSubAll.Add3, AcSubAll.Post,AcSubAll.PinCode, " +
                "AcSubAll.AcOpenDt,AcSubAll.TaxNo As RefNo,AcSubAll.LocId, AcSubAll.BrPfix,AcSubAll.BrName,AcSubAll.AcPfix,AcSubAll.AcParentName, " +
                "AcSubAll.AcParentNameK, AcSubAll.EccNo , AcSubAll.MemAcPfix,AcSubAll.MemShortAc,AcSubAll.MemberNo , " +
                "AcSubK.SaluteK, AcSubK.NameK, AcSubK.PNameK, AcSubK.Add1K, AcSubK.Add2K, AcSubK.Add3K, AcSubK.PostK " +
                "FROM " + strSQL1 + " LEFT OUTER JOIN AcSubAll " + Common.Settings.dbNoLockString + " " +
                " ON LinkedLedgBalance.AcSubId = AcSubAll.AcmastId " +
                " LEFT OUTER JOIN  AcSubK " + Common.Settings.dbNoLockString + " " +
                "ON AcSubAll.AcMastId = AcSubK.AcMastId  AND AcSubK.Lang ='" + Common.Settings.generalSetting.lang.Trim() + "' AND (AcSubK.PartyLang IS NULL OR AcSubK.PartyLang ='" + Common.Settings.generalSetting.lang.Trim() + "') " +
                "WHERE " + strMastCondiString + " ORDER BY AcSubAll.BrPfix,AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix";

            System.Data.DataSet ds;

            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSQLSTRING);
            }
            return ds;
        }

        /// <summary>
        /// Lists, per sub-account, the voucher movements selected by dtString together with a
        /// single opening-balance row. Each movement row carries the date of the last credit
        /// voucher up to that date, and party details come from AcSubAll.
        /// </summary>
        public System.Data.DataSet getLinkedAcBalanceDetail(string condiString,string dtString, string strMastCondiString,string strFDt,string strTdate, string locID, string secID, string orderString)
        {
            DataBase db = new DataBase();
            string locString;
            locString = "1=1";
            if (!(locID == null) && locID != "#ALL")
            {
                locString = locString + " AND voucher.LocId = '" + EscapeSqlLiteral(locID) + "'";
            }
            if (!(secID == null) && secID != "#ALL")
            {
                locString = locString + " AND voucher.SecId = '" + EscapeSqlLiteral(secID) + "'";
            }

            // This is the reverse of getLinkedAcBalance: a condition written for AcSubSum is
            // rewritten to run on Voucher, after lower-casing so that Replace matches any casing.
            condiString = condiString.ToLower();
            condiString = condiString.Replace("acsubsum", "voucher");

            // The movement half groups on dt, remark, Dr and Cr, so only lines with identical
            // values on the same day merge. The opening half sums Dr minus Cr for vouchers dated
            // on or before strFDt, uses a null date, and is dropped when the result is zero. UNION
            // also removes fully duplicate rows. SQL Server sorts NULL first in ascending order,
            // so each sub-account's opening row comes before its dated movements.
            string strSQL1 = "  " +
            "SELECT LinkedLedgBalance.dt,LinkedLedgBalance.AcMastId,LinkedLedgBalance.AcHeadId, LinkedLedgBalance.AcSubId, isnull(LinkedLedgBalance.remark,'') as Remark, " +
            "LinkedLedgBalance.LastReceiptDt, " +
            " ISNULL(LinkedLedgBalance.opBAL,0) AS opBal, LinkedLedgBalance.cr, LinkedLedgBalance.Dr, " +
            " AcSubAll.Account, AcSubAll.Pfix, AcSubAll.Pzero, AcSubAll.Vcno, AcSubAll.Sfix,AcSubAll.ShortAc,AcSubAll.PartyMastId, " +
            "AcSubAll.salute, AcSubAll.Name, AcSubAll.Prelation, AcSubAll.Pname, AcSubAll.DoorNo, " +
            "AcSubAll.Add1, AcSubAll.Add2, AcSubAll.Add3, AcSubAll.Post,AcSubAll.PinCode, " +
            "AcSubAll.AcOpenDt,AcSubAll.TaxNo As RefNo, AcSubAll.LocId, AcSubAll.BrPfix,AcSubAll.BrName,AcSubAll.AcPfix,AcSubAll.AcParentName,AcSubAll.AcParentNameK " +
            " " +
            " FROM   (  " +
            " SELECT Voucher.AcMastId, Voucher.AcHeadId, Voucher.AcSubId,sum(Voucher.Cr) as Cr, sum(Voucher.Dr) as Dr , 0 as OpBal, dt,Voucher.Remark, " +
            " ISNULL(dbo.getLastCrVoucherDt(Voucher.AcSubId ,voucher.dt,'" + EscapeSqlLiteral(locID) + "','" + EscapeSqlLiteral(secID) + "'),'') AS LastReceiptDt " +
            " FROM Voucher " +
            " WHERE  voucher.r =0 and Voucher.T = 0 and " + condiString + " and " + dtString + " AND " + locString +
            " GROUP BY  voucher.dt,Voucher.AcMastId,Voucher.AcHeadId, Voucher.AcSubId,Voucher.Remark,voucher.Dr, Voucher.Cr " +
            
            // OPENING
            " union  " +
            " SELECT Voucher.AcMastId, Voucher.AcHeadId, Voucher.AcSubId,0 as Cr, 0 as Dr ,sum(dr)- sum(cr) as OpBal,null as dt,'' as Remark, null AS LastReceiptDt " +
            " FROM Voucher " +
            " WHERE  voucher.r =0 and Voucher.T = 0 and " + condiString + "   and  voucher.dt <='" + EscapeSqlLiteral(strFDt) + "' AND " + locString +
            " GROUP BY Voucher.AcMastId,Voucher.AcHeadId, Voucher.AcSubId having sum(dr)- sum(cr) <> 0 " +
            " ) as LinkedLedgBalance " +
            " LEFT JOIN AcSubAll  (NOLOCK)  ON LinkedLedgBalance.AcSubId = AcSubAll.AcmastId  " +
            " WHERE " + strMastCondiString + " ORDER BY AcSubAll.BrPfix,AcSubAll.Pfix,AcSubAll.Vcno,AcSubAll.Sfix,LinkedLedgBalance.dt";

            System.Data.DataSet ds;
            using (IDbConnection cn = db.GetConnection())
            {
                ds = db.ExecuteDataset(cn, CommandType.Text, strSQL1);
            }
            return ds;
        }

        /// <summary>
        /// Doubles each apostrophe so a value stays inside its quoted SQL literal. For example,
        /// "a'b" becomes "a''b". Null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

    }

}
