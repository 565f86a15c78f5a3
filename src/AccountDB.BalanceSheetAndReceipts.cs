/*
 * Reads account movements and balances from the database and returns them as DataSets for report
 * screens. Every method creates its own DataBase helper and runs its work inside one using block,
 * so the connection is disposed before the DataSet is returned. Some methods splice caller values
 * into SQL text, passing them through escapeSql first. Others call a stored procedure with typed
 * parameters. The location value "#ALL" means "no location filter": some methods drop the filter,
 * one sends null, and the balance methods pass it on as text. Overloads without a year-start
 * argument take Settings.locationInfo.yearStartDt and delegate to the full version.
 */
using System;
using System.Data;
using Common;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace DataAccess
{
    public partial class AccountDB
    {
        /// <summary>
        /// Runs one query per row of templocIDs.Tables[0], which must have LocSecId and name
        /// columns. All rows go into one DataSet under one table name, tagged with the location's
        /// id and name. With no location rows, no query runs and an empty DataSet with no tables
        /// comes back.
        /// </summary>
        public DataSet getRanDALLWITHOP(string fromDate, string toDate, DataSet templocIDs,string strYrStartDt)
        {
            // Escaped once here, because these values are concatenated into every per-location
            // query below.
            fromDate = escapeSql(fromDate);
            toDate = escapeSql(toDate);
            strYrStartDt = escapeSql(strYrStartDt);
            
            DataSet dt = new DataSet();
            DataBase db = new DataBase();
            string strQuery;
            // One connection serves every iteration of the loop, rather than one connection per
            // location.
            using (IDbConnection dbConn = db.GetConnection())
            {
                foreach (DataRow dr in templocIDs.Tables[0].Rows)
                {
                    // For each account, the query gives the group and account names, an opening
                    // balance from the AcOpBal function (up to fromDate, from the year start, for
                    // this location, sub-location '#ALL'), and the CR/DR totals from AcSum within
                    // the range for this location. Accounts whose AcActId is '#ACACTCASH' are
                    // excluded. An account is kept only if at least one of its opening balance, CR
                    // or DR is non-zero. The LEFT JOIN plus ISNULL turns an account with no
                    // movement into CR=0, DR=0 instead of dropping it.
                    strQuery = "SELECT '" + escapeSql(dr["LocSecId"]) + "' AS locsecid,'" + escapeSql(dr["name"]) + "' AS LocSecName,"
                    + " AccountGrp.Pname As AcParentPname"
                    + ",AccountGrp.Account AS AcparentName, AccountGrp.Accountk AS AcparentNameK"
                    + ",  Account.AcParentId,Account.AcMastId"
                    + " , Account.Account "
                    + ",Account.Accountk "
                    + ",Account.Pname, ISNULL(" + Settings.dbFuncPfix + "AcOpBal(Account.AcmastId,'" + fromDate
                    + "','" + strYrStartDt + "','" + escapeSql(dr["LocSecID"]) + "','#ALL'),0) AS OPBAL "
                    + ", ISNULL(TOTCRDR.CR,0) AS CR,ISNULL(TOTCRDR.DR,0) As DR "
                    + " FROM "
                    + " account " + Settings.dbNoLockString + " INNER JOIN AccountGrp " + Settings.dbNoLockString
                    + " ON Account.AcParentId = AccountGrp.AcMastId "
                    + " LEFT OUTER JOIN  "
                    + " (SELECT AcSum.ACMASTID,SUM(AcSum.CR) AS CR,SUM(AcSum.DR) AS DR  FROM AcSum " + Settings.dbNoLockString
                    + " WHERE Acsum.locid = '" + escapeSql(dr["LocSecId"]) + "' AND AcSum.Dt >='" + fromDate + "'"
                    + " AND AcSum.Dt <='" + toDate + "' GROUP BY Acsum.LocId,acsum.AcmastId  HAVING SUM(AcSum.CR) <>0 "
                    + " OR SUM(AcSum.DR) <>0 "
                    + " ) AS TOTCRDR "
                    + " ON Account.AcMastId = TOTCRDR.AcMastId "
                    + " WHERE ISNULL(Account.AcActId,'') != '#ACACTCASH' AND  (ISNULL(" + Settings.dbFuncPfix + "AcOpBal(Account.AcmastId,'" + fromDate
                    + "','" + strYrStartDt + "','" + escapeSql(dr["LocSecID"]) + "','#ALL'),0) <> 0 "
                    + " OR ISNULL(TOTCRDR.CR,0)  <>0 OR ISNULL(TOTCRDR.DR,0) <>0) ORDER BY AccountGrp.Pname,Account.Pname";
                    // Every pass fills the table name "RANDDWITHOP" of the same DataSet, so the
                    // results of all locations end up under that single name.
                    db.FillDataset(dbConn, CommandType.Text, strQuery, dt, "RANDDWITHOP");
                }
            }
            return dt;
        }
        /// <summary>
        /// Returns a single aggregate row with the total DR and CR of one account between fromDate
        /// and toDate, optionally limited to a location and a section. When no AcSum rows match,
        /// SQL SUM yields NULL rather than 0 for both columns.
        /// </summary>
        public DataSet getMonthWiseRandD(string fromDate, string toDate, string strLocation,string strSubLocation, string acmastID, string condiString,
                string orderSting)
        {
            fromDate = escapeSql(fromDate);
            toDate = escapeSql(toDate);
            strLocation = escapeSql(strLocation);
            strSubLocation = escapeSql(strSubLocation);
            acmastID = escapeSql(acmastID);
            DataBase db = new DataBase();
            // "1=1" is a neutral starting condition, so each filter below can always be appended
            // with " AND ". Example: strLocation "L1" with strSubLocation "#ALL" gives "1=1 AND
            // AcSum.LocId = 'L1'".
            string strCondition = "1=1";
            // The comparison with "#ALL" happens after escapeSql, so it is the escaped value that
            // is tested.
            if (strLocation != "#ALL")
            {
                strCondition = strCondition + " AND AcSum.LocId = '" + strLocation + "'";
            }
            if (strSubLocation != "#ALL")
            {
                strCondition = strCondition + " AND AcSum.SecId = '" + strSubLocation + "'";
            }
            // Dates are compared as quoted strings, so the caller's date format must be one the
            // database can convert for the AcSum.Dt comparison. Both bounds are inclusive.
            string strQuery = "SELECT Sum(AcSum.dr) As DR, Sum(AcSum.cr) As CR "
                + " FROM AcSum " + Settings.dbNoLockString
                + " where acmastid = '" + acmastID + "' AND AcSum.Dt >= '" + fromDate
                + "' AND AcSum.Dt <='" + toDate + "'" + " AND " + strCondition;
            DataSet dt;
            using (IDbConnection dbConn = db.GetConnection())
            {
                dt = db.ExecuteDataset(dbConn, CommandType.Text, strQuery);
            }
            return dt;
        }

        /// <summary>
        /// Same account, date and location filtering as getMonthWiseRandD. Instead of summing, it
        /// returns each matching AcSum row (account id, date, dr, cr) in ascending date order.
        /// </summary>
        public DataSet getDayWiseRandD(string fromDate, string toDate, string strLocation, string strSubLocation, string acmastId, string condiString,
            string orderSting)
        {
            fromDate = escapeSql(fromDate);
            toDate = escapeSql(toDate);
            strLocation = escapeSql(strLocation);
            strSubLocation = escapeSql(strSubLocation);
            acmastId = escapeSql(acmastId);
            DataBase db = new DataBase();
            // Builds the same optional LocId/SecId filter as the monthly query, with "#ALL"
            // meaning that filter is left out.
            string strCondition = "1=1";
            if (strLocation != "#ALL")
            {
                strCondition = strCondition + " AND AcSum.LocId = '" + strLocation + "'";
            }
            if (strSubLocation != "#ALL")
            {
                strCondition = strCondition + " AND AcSum.SecId = '" + strSubLocation + "'";
            }
            string strQuery = "SELECT AcSum.AcMastId, AcSum.dt, AcSum.dr, AcSum.cr "
            + " FROM AcSum " + Settings.dbNoLockString
            + " where acmastid = '" + acmastId + "' AND AcSum.Dt >= '" + fromDate
            + "' AND AcSum.Dt <='" + toDate + "'" + " AND " + strCondition
            + " ORDER BY AcSum.Dt";
            DataSet dt;
            using (IDbConnection dbConn = db.GetConnection())
            {
                dt = db.ExecuteDataset(dbConn, CommandType.Text, strQuery);
            }
            return dt;
        }
        /// <summary>
        /// Uses the current location's year start date from Settings as the opening-balance start.
        /// </summary>
        public DataSet getRandDOpCl(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string actid)
        {
            return getRandDOpCl(fromDate, toDate, strLocation, strSubLocation, parentId, actid, Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Calls the stored procedure getRandDwithOP. "#ALL" locations and an empty parentId are
        /// turned into null before being passed. actid is passed unchanged, so an empty actid
        /// reaches the procedure as an empty string, not null.
        /// </summary>
        public DataSet getRandDOpCl(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string actid,string strYrStartDt)
        {
            DataBase db = new DataBase();
            // Here "#ALL" is sent as a null parameter value rather than left out of the SQL,
            // unlike the text-query methods above.
            if (strLocation == "#ALL")
            {
                strLocation = null;
            }
            if (strSubLocation == "#ALL")
            {
                strSubLocation = null;
            }
            if (parentId == string.Empty)
            {
                parentId = null;
            }
            DataSet dt;
            using (IDbConnection dbConn = db.GetConnection())
            {
                // The command is made and its parameters are added inside the using block, so it
                // runs on the connection opened there.
                DbCommand storedProcCommand = db.getStoredProcCommand("getRandDwithOP");
                storedProcCommand.CommandType = CommandType.StoredProcedure;
                // The dates arrive as strings but are declared as DbType.DateTime, so they must be
                // in a form the data provider can convert when the command executes.
                db.addInParameter(storedProcCommand, "@fDate", DbType.DateTime, fromDate);
                db.addInParameter(storedProcCommand, "@tDate", DbType.DateTime, toDate);
                db.addInParameter(storedProcCommand, "@yearStart", DbType.DateTime, strYrStartDt);
                db.addInParameter(storedProcCommand, "@locId", DbType.String, strLocation);
                db.addInParameter(storedProcCommand, "@secId", DbType.String, strSubLocation);
                db.addInParameter(storedProcCommand, "@parentId", DbType.String, parentId);
                db.addInParameter(storedProcCommand, "@actid", DbType.String, actid);
                dt = db.ExecuteDataset(dbConn, storedProcCommand);
            }
            return dt;
        }
        /// <summary>
        /// Group-level balance-sheet figures with the year start taken from
        /// Settings.locationInfo.yearStartDt.
        /// </summary>
        public DataSet getBalSheetGroup(string fromDate, string toDate, string strLocation, string strSubLocation,
            string condiString, string orderSting)
        {
            return getBalSheetGroup(fromDate, toDate, strLocation, strSubLocation, condiString, orderSting,Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Returns every AccountGrp row flagged BALSHEET = 1, with its balance as of toDate from
        /// the ACBAL function, counted from strYrStartDt. A NULL balance is reported as 0. The
        /// location and sub-location are passed to ACBAL as given, so "#ALL" reaches the function
        /// as text.
        /// </summary>
        public DataSet getBalSheetGroup(string fromDate, string toDate, string strLocation, string strSubLocation,
            string condiString, string orderSting,string strYrStartDt)
        {
            DataBase db = new DataBase();
            // Settings.dbFuncPfix is prepended to the function name, and Settings.dbNoLockString
            // is placed after the table name. Both are spliced in unescaped as part of the SQL
            // text.
            string strQuery = "SELECT  AcMastId,Account,AcParentId, ISNULL(" + Settings.dbFuncPfix + "ACBAL(ACMASTID,'"
                 + escapeSql(toDate) + "','" + escapeSql(strYrStartDt) + "','" + escapeSql(strLocation) + "','" + escapeSql(strSubLocation) + "'),0) AS BAL" 
                 + " FROM AccountGrp " + Settings.dbNoLockString + " WHERE BALSHEET = 1";
            DataSet dt;
            using (IDbConnection dbConn = db.GetConnection())
            {
                dt = db.ExecuteDataset(dbConn, CommandType.Text, strQuery);
            }
            return dt;
        }
        /// <summary>
        /// Account-level balance-sheet figures with the year start taken from
        /// Settings.locationInfo.yearStartDt.
        /// </summary>
        public DataSet getBalSheetAccount(string fromDate, string toDate, string strLocation, string strSubLocation,
            string condiString, string orderSting)
        {
            return getBalSheetAccount(fromDate, toDate, strLocation, strSubLocation, condiString, orderSting,Settings.locationInfo.yearStartDt);
        }
        /// <summary>
        /// Same query shape as getBalSheetGroup, but it reads individual Account rows flagged
        /// BALSHEET = 1 instead of groups. The two results can therefore be matched on AcParentId
        /// against group AcMastId.
        /// </summary>
        public DataSet getBalSheetAccount(string fromDate, string toDate, string strLocation, string strSubLocation,
            string condiString, string orderSting,string strYrStartDt)
        {
            DataBase db = new DataBase();
            string strQuery = "SELECT  AcMastId,Account,AcParentId, ISNULL(" + Settings.dbFuncPfix + "ACBAL(ACMASTID,'"
                 + escapeSql(toDate) + "','" + escapeSql(strYrStartDt) + "','" + escapeSql(strLocation) + "','" + escapeSql(strSubLocation) + "'),0) AS BAL"
                 + " FROM Account " + Settings.dbNoLockString + " WHERE BALSHEET = 1";
            DataSet dt;
            using (IDbConnection dbConn = db.GetConnection())
            {
                dt = db.ExecuteDataset(dbConn, CommandType.Text, strQuery);
            }
            return dt;
        }

        /// <summary>
        /// Delegates the whole balance sheet to the GetBalanceSheet stored procedure with the date
        /// range, location and section. Unlike getRandDOpCl, location values are not mapped from
        /// "#ALL" to null here.
        /// </summary>
        public DataSet getBalSheet(string fromDate, string toDate, string location, string subLocation, string condiString, string orderSting)
        {
            DataBase db = new DataBase();
            using (IDbConnection dbConn = db.GetConnection())
            {
                DbCommand storedProcCommand = db.getStoredProcCommand("GetBalanceSheet");
                storedProcCommand.CommandType = CommandType.StoredProcedure;
                db.addInParameter(storedProcCommand, "@fDate", DbType.DateTime, fromDate);
                db.addInParameter(storedProcCommand, "@tDate", DbType.DateTime, toDate);
                db.addInParameter(storedProcCommand, "@locId", DbType.String, location);
                db.addInParameter(storedProcCommand, "@secId", DbType.String, subLocation);
                // Returning from inside the using block still disposes the connection, after
                // ExecuteDataset has produced the DataSet.
                return db.ExecuteDataset(dbConn, storedProcCommand);
            }      
        }

        /// <summary>
        /// Builds day-book rows from bills joined to vouchers within the date range. Only rows with
        /// R = 0 are used, and bills must also have T = 0. A non-zero ShrinkType on the account or
        /// the bill collapses the detail. Example: Account.ShrinkType 0 with Billmast.ShrinkType 2
        /// gives ACHEADID = voucher.ACMASTID, ACSUBID = voucher.AcHeadId, VOUCHERID '' and the
        /// remaining detail columns blank. Because GROUP BY repeats the same CASE expressions, the
        /// collapsed vouchers merge into one row and their amounts are summed.
        /// </summary>
        private DataSet getDayBookOLD(string fromDate, string toDate, string locId, string secId, string condiString)
        {

            string strCondition = "1=1";
            // Here the location condition replaces "1=1" rather than appending to it. The section
            // condition is then appended with " AND ".
            if (locId != "#ALL")
            {
                strCondition = "Billmast.LocId ='" + locId + "'";
            }
            if (secId != "#ALL")
            {
                strCondition = strCondition + " AND Billmast.SecId ='" + secId + "'";
            }
            // The no-lock text from Settings is reused after each joined table name.
            string tempTable = Settings.dbNoLockString;
            // Amounts are split by DescACMast.ACACTID. For '#ACACTCASH' the voucher DR/CR go into
            // DR/CR; for any other value they go into AJDR/AJCR. The HAVING clause drops groups
            // whose four totals add up to zero or less. The GROUP BY list must stay in step with
            // the non-aggregated SELECT expressions. Any CASE changed in one place must be changed
            // identically in the other, or the database will reject the query. Names come from
            // AcMastK in the language from Settings.generalSetting.lang.
            string strQuery = ""
                + " SELECT Billmast.DT,Billmast.UN,Billmast.UC"
                + ",voucher.ACMASTID"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN voucher.ACMASTID ELSE voucher.ACHEADID END As ACHEADID"
                + ", CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType = 1 THEN voucher.AcMastId "
                + " ELSE CASE WHEN Account.ShrinkType=2 OR BillMast.ShrinkType= 2 THEN voucher.AcHeadId "
                + " ELSE voucher.AcSubId END END As ACSUBID "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE "
                + "VOUCHER.VOUCHERID  end AS VOUCHERID "
                + ", CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END AS ABRIVATION"
                + ", CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END AS NARRATION"
                + ", CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END AS BILLMASTID"
                + ", Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname,"
                + "CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1 THEN ' As per details '  ELSE achead.pfix END AS ACHEADPFIX"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END AS ACNO" 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END AS ShortAc" 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Pfix END AS AcSubPfix" 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Pzero END AS AcSubPzero" 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END AS AcSubVcNo" 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Sfix END AS AcSubSfix" 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END AS NAME " 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcMastK.NameK END AS NAMEK " 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END AS REMARKS"
                + ", CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end AS BILLNO"
                + ", CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end AS BILLPFIX"
                + ", CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end AS BILLVCNO"
                + ", CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end AS BILLSFIX"
                + ", CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end As MID "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Pfix  end As PartyNoPfix"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN 0 ELSE PartyAll.Vcno  end As PartyNoVcno"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Sfix  end As PartyNoSfix"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.PartyNo  end As PartyNo"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.CqLeafNo END AS CqLeafNo"
                + ", SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS DR"
                + ", SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) AS AJDR"
                + ", SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CR "
                + ", SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) AS AJCR "
                + " FROM Billmast " + tempTable + " INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId AND Voucher.R = 0 "
                + " LEFT OUTER JOIN Narration " + tempTable + " ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0 "
                + " LEFT OUTER JOIN VoucherBillType " + tempTable + " ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0 "
                + " LEFT OUTER JOIN AcSub " + tempTable + " ON voucher.AcSubId = AcSub.AcMastId AND AcSub.R = 0 "
                + " LEFT OUTER JOIN AcMastK " + tempTable + " ON Acsub.AcMastId = AcmastK.AcmastId AND AcmastK.R = 0 "
                + " AND AcmastK.Lang = '" + Settings.generalSetting.lang + "'"
                + " LEFT OUTER JOIN AcHead " + tempTable + " ON voucher.AcHeadId = AcHead.AcMastId AND AcHead.R = 0 " 
                + " LEFT OUTER JOIN Account " + tempTable + " ON voucher.AcMastId = Account.AcMastId AND Account.R = 0 " 
                + " LEFT OUTER JOIN DescACMast " + tempTable + " ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0 " 
                + " LEFT OUTER JOIN PartyAll " + tempTable + " ON AcSub.PartyMastId = PartyAll.PartyMastId " 
                + " WHERE Billmast.R = 0 AND Billmast.T = 0 " 
                + " AND Voucher.Dt >= '" + fromDate + "' AND Voucher.Dt<='" + toDate + "'" 
                + " AND ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' AND " + strCondition
                + " GROUP BY Billmast.Dt,voucher.AcMastId"
                + " , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN voucher.AcMastId ELSE voucher.AcHeadId END " 
                + " , CASE WHEN Account.ShrinkType=1 OR Billmast.ShrinkType = 1 THEN voucher.AcMastId"
                + " ELSE CASE WHEN Account.ShrinkType=2 OR BillMast.ShrinkType= 2 THEN voucher.AcHeadId"
                + " ELSE voucher.AcSubId END END " 
                + " , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID  end " 
                + " ,  Billmast.UN,Billmast.UC"
                + " , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END "
                + " , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END "
                + " , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END " 
                + " , Account.Account,Account.AccountK,Account.PrintOrder,Account.Pname," 
                + "CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1 THEN ' As per details '  ELSE achead.pfix END " 
                + " , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END " 
                + " , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END " 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END " 
                + " , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END " 
                + " , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcmastK.NameK END " 
                + " , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END "
                + " , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end"
                + " , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pzero END "
                + " , CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end " 
                + " , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end" 
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Pfix  end"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN 0 ELSE PartyAll.Vcno  end"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Sfix  end"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.PartyNo end"
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.CqLeafNo END "
                + " , CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end "
                + " HAVING SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) + "
                + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) + "
                + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) + "
                + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) > 0 " 
                + " ORDER BY Account.Pname";
            // The configuration value is read before the query runs, because it decides which
            // extra sort keys are appended after ORDER BY Account.Pname.
            ConfigMastDB configDb = new ConfigMastDB();
            // When the setting equals 1, the sub-account number parts (AcSub Pfix, Vcno, Sfix)
            // sort before the bill number parts (Billmast pFIX, vCNO, SFIX). Any other value puts
            // the bill number parts first.
            if ((int)configDb.getConfigNByID("#CM547", Settings.userInfo.userId) == 1)
            {
                strQuery = strQuery
                + ",CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END "
                + ", CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end "
                + ", CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end " 
                + ", CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end";
            }
            else
            {
                // Same six sort expressions as the branch above, with the two groups in the
                // opposite order.
                strQuery = strQuery
                + ", CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end "
                + ", CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end " 
                + ", CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end"
                + ",CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END "
                + ", CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END ";
            }
            DataBase db = new DataBase();
            DataSet dt;
            using (IDbConnection dbConn = db.GetConnection())
            {
                // The finished text is executed as one statement on a connection opened only for
                // this call.
                dt = db.ExecuteDataset(dbConn, CommandType.Text, strQuery);
            }
            return dt;
        }

    }
}
