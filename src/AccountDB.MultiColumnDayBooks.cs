/*
 * Builds and runs SQL text that reads voucher lines joined to their bills and returns day-book
 * rows as DataSets filtered by date and location. Each query method assembles its WHERE clause
 * from the caller's date, location and section strings, passing every one through EscapeSqlValue
 * before placing it between single quotes. The two multi-column queries blank or substitute
 * per-line columns according to ShrinkType values, group the result and split voucher Dr and Cr
 * into separate summed columns by an ACACTID value. Every method opens its own DataBase connection
 * inside a using block, runs the text with ExecuteDataset and returns the filled DataSet; no state
 * is kept between calls.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OracleClient;

using Common;

namespace DataAccess
{
    public partial class AccountDB
    {
        /// <summary>
        /// Returns the voucher lines posted on one exact date to the '#IS' account whose voucher
        /// location is locId, each paired with its bill and with the names and prefixes of both the
        /// bill's location and the voucher's location. dt is compared by equality with Billmast.DT,
        /// so it must be in a form the database accepts for that column.
        /// </summary>
        public DataSet getInterSoleDayBook(string dt, string locId)
        {
            // LocSec is joined twice: the plain alias resolves Billmast.LocId and LocSec_1
            // resolves voucher.LocId, so LocSec.name and ConLocName sit side by side in one row.
            // The inner joins drop any line whose bill, either location row or bill subtype row is
            // missing, while Narration is left-joined so bills without one still appear with a
            // null narration. Only rows with R = 0 in Billmast and Voucher are kept, sorted by the
            // bill's Pfix, Vcno and Sfix parts.
            string cmds = "SELECT Billmast.Dt, Billmast.BillNo, voucher.Dr, voucher.Cr, Billmast.LocId, voucher.LocId AS ConLocId,Narration.Narration, "
                      + " Narration.NarrationK, Billmast.BillmastId, LocSec.name, LocSec.BrPfix, LocSec_1.name AS ConLocName, LocSec_1.BrPfix AS ConLocBrPfix, VoucherBillType.Name AS VcTypeSubName , "
                      + " dbo.VoucherBillType.Pfix As VcTypeSubPfix "
                      + " FROM Billmast INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId INNER JOIN "
                      + " LocSec ON Billmast.LocId = LocSec.LocSecId INNER JOIN  LocSec AS LocSec_1 ON voucher.LocId = LocSec_1.LocSecId INNER JOIN VoucherBillType ON "
                      + " Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId LEFT OUTER JOIN  Narration ON Billmast.BillmastId = Narration.BillMastId "
                      + " WHERE VOUCHER.LOCID ='" + EscapeSqlValue(locId) + "' AND BILLMAST.DT ='" + EscapeSqlValue(dt) + "' AND VOUCHER.AcMastId ='#IS' AND Billmast.R = 0 AND Voucher.R = 0 "
                      + " ORDER BY Billmast.Pfix,Billmast.Vcno,Billmast.Sfix";
            DataSet objDs;

            DataBase objDb = new DataBase();

            // The connection exists only inside the using block; the DataSet is filled there and
            // returned after the connection is disposed, which works because a DataSet keeps its
            // rows independently of any connection.
            using (IDbConnection cnn = objDb.GetConnection())
            {
                objDs = objDb.ExecuteDataset(cnn, CommandType.Text, cmds);
            }

            return objDs;
        }


        /// <summary>
        /// Builds a day book for a date range that leaves out lines whose own Account row has
        /// ACACTID '#ACACTCASH' (lines with no Account row are kept through ISNULL) and splits the
        /// rest by the ACACTID of the DescACMast row: '#ACACTCASH' amounts sum into DR and CR, all
        /// others into AJDR and AJCR. Collapsing here depends on both Account.ShrinkType and
        /// Billmast.ShrinkType, whereas getMultiColumnDayBook looks only at the bill.
        /// </summary>
        private DataSet getDayBookOLd(string fromDate, string toDate, string locId, string secId, string condiString)
        {
            // Starts as the always-true '1=1' so the WHERE clause can append it after AND even
            // when neither filter applies.
            string locSecString = "1=1";
            // '#ALL' for either argument disables that filter. Example: locId 'L1' with secId
            // '#ALL' gives Billmast.LocId ='L1'; both '#ALL' leaves '1=1'.
            if (locId != "#ALL")
            {
                locSecString = "Billmast.LocId ='" + EscapeSqlValue(locId) + "'";
            }
            // The section test is always appended with AND, so when only secId is given the result
            // is '1=1 AND Billmast.SecId =...', which is still valid SQL.
            if (secId != "#ALL")
            {
                locSecString = locSecString + " AND Billmast.SecId ='" + EscapeSqlValue(secId) + "'";
            }

            // This settings text is placed after every table name in the FROM clause except
            // voucher, so whatever it holds becomes part of the SQL.
            string noLock = Settings.dbNoLockString;

            // A line is collapsed when Account.ShrinkType is nonzero, Billmast.ShrinkType is 1, or
            // the bill's ShrinkType is 2 and the line has Dr, or 3 and it has Cr; collapsed lines
            // get '' or 0 for voucher, sub-account, party, cheque and remark columns, so GROUP BY
            // merges them. ACSUBID becomes AcMastId, AcHeadId when Account.ShrinkType is 2, else
            // AcSubId. Example: Account.ShrinkType 0, Billmast.ShrinkType 2: a Dr 100 line gets
            // ACSUBID = AcMastId and blank details, while a Cr line of that bill keeps its AcSubId
            // and details.
            string cmds = "SELECT Billmast.DT,Billmast.UN,Billmast.UC,voucher.ACMASTID, "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType =1 or ( Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) "
                  + " THEN voucher.ACMASTID ELSE voucher.ACHEADID END As ACHEADID, "
                  + " CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType = 1 or (Account.ShrinkType=0 AND Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Account.ShrinkType=0 AND Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN voucher.AcMastId ELSE "
                  + " CASE WHEN Account.ShrinkType=2 OR  (Account.ShrinkType=0 AND Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Account.ShrinkType=0 AND Billmast.ShrinkType = 3 and Voucher.Cr <> 0)  THEN voucher.AcHeadId ELSE voucher.AcSubId END END As ACSUBID,  "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE VOUCHER.VOUCHERID  end "
                  + " AS VOUCHERID , "
                  + " CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END AS ABRIVATION, CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END AS NARRATION, CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END AS BILLMASTID, Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname,  "
                  + " CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1  OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN ' As per details '  ELSE achead.pfix END AS ACHEADPFIX, "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Account END AS ACNO,  "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.ShortAc END AS ShortAc,  "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pfix END AS AcSubPfix, "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pzero END AS AcSubPzero, "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE ISNULL(AcSub.Vcno,0) END AS AcSubVcNo, "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Sfix END AS AcSubSfix, "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Name END AS NAME , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcMastK.NameK END AS NAMEK , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE voucher.Remark END AS REMARKS, CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end AS BILLNO, CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end AS BILLPFIX, CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end AS BILLVCNO, CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end AS BILLSFIX,CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end As MID ,"

                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.Pfix  end As PartyNoPfix , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE PartyAll.Vcno  end As PartyNoVcno , CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.Sfix  end As PartyNoSfix, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.PartyNo  end As PartyNo,"
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE voucher.CqLeafNo END AS CqLeafNo , "

                   + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS DR, "
                  + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) AS AJDR, "
                  + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CR, "
                  + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) AS AJCR  "
                      + " FROM Billmast "+noLock+" INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId  "
                      + " LEFT OUTER JOIN Narration "+noLock+" ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0  "
                      + " LEFT OUTER JOIN VoucherBillType "+noLock+" ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId "
                      + " AND VoucherBillType.R = 0  "
                      + " LEFT OUTER JOIN AcSub "+noLock+" ON voucher.AcSubId = AcSub.AcMastId AND AcSub.R = 0  "
                      + " LEFT OUTER JOIN AcMastK "+noLock+" ON Acsub.AcMastId = AcmastK.AcmastId AND AcmastK.R = 0 AND AcmastK.Lang = '" + Settings.generalSetting.lang+"' "

                  + " LEFT OUTER JOIN AcHead "+noLock+" ON voucher.AcHeadId = AcHead.AcMastId AND AcHead.R = 0  "
                  + " LEFT OUTER JOIN Account "+noLock+" ON voucher.AcMastId = Account.AcMastId AND Account.R = 0  "
                  + " LEFT OUTER JOIN DescACMast "+noLock+" ON VOUCHER.DescAcMastId = DescACMast.ACMASTID AND DescACMast.R = 0  "
                  
                  + " LEFT OUTER JOIN PartyAll "+noLock+" ON AcSub.PartyMastId = PartyAll.PartyMastId " 
                  + " WHERE Billmast.R = 0 AND Billmast.T = 0 AND Voucher.R =0  "
                  + " AND Voucher.Dt >= '" + EscapeSqlValue(fromDate) + "' " +
                  "AND Voucher.Dt<='" + EscapeSqlValue(toDate) + "' AND ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' AND " + locSecString +
                  " GROUP BY Billmast.Dt,voucher.AcMastId,  "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType =1 or (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0)  "
                  + " THEN voucher.ACMASTID ELSE voucher.ACHEADID END ,"
                   + " CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType = 1 or (Account.ShrinkType=0 AND Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Account.ShrinkType=0 AND Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN voucher.AcMastId ELSE   CASE WHEN Account.ShrinkType=2 OR  (Account.ShrinkType=0 and Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Account.ShrinkType=0 and Billmast.ShrinkType = 3 and Voucher.Cr <> 0)  THEN voucher.AcHeadId ELSE voucher.AcSubId END END ,  "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE VOUCHER.VOUCHERID  end "
                  + "  ,  Billmast.UN,Billmast.UC,  "
                  + " CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END ,  CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END ,  CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END ,  Account.Account,Account.AccountK,Account.PrintOrder,Account.Pname,  "
                  + " CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1  OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN ' As per details '  ELSE achead.pfix END, "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Account END ,  "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.ShortAc END , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pfix END , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE ISNULL(AcSub.Vcno,0) END , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Sfix END , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Name END  ,  "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcmastK.NameK END  , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE voucher.Remark END , "
                  + " CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end , " 
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pzero END , "
                  + " CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end , "

                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.Pfix  end , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE PartyAll.Vcno  end , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.Sfix  end , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE PartyAll.PartyNo end , "
                  + " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE voucher.CqLeafNo END , "
                  + " CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end "

                  + " HAVING SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) +  SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.DR END ) + "
                  + " SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) +  SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH' THEN 0.00 ELSE VOUCHER.CR END ) > 0 ";

            // The HAVING clause ending the text above keeps only groups whose four sums add up to
            // more than zero; sorting starts with Account.Pname and the secondary keys are
            // appended next.
            cmds= cmds+"ORDER BY Account.Pname";

            ConfigMastDB objCdb = new ConfigMastDB();
            // When the per-user value for '#CM547' is 1, rows with the same Pname sort by the
            // sub-account's Pfix, Vcno and Sfix before the bill's Pfix, Vcno and Sfix; any other
            // value puts the bill number parts first.
            if ((int)objCdb.getConfigNByID("#CM547", Settings.userInfo.userId) == 1)
            {
                // Each sort expression is copied from the GROUP BY list, since a grouped query can
                // only be ordered by grouping expressions or aggregates.
                cmds = cmds + ",CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pfix END,  "
                    + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE ISNULL(AcSub.Vcno,0) END, "
                    + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Sfix END, "
                 + " CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end, CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , "
                    + " CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end";
            }
            else
            {
                // The same six keys as the branch above, in the opposite order: bill number parts
                // first, then sub-account number parts.
                cmds= cmds +",CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end, CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , "
                    +" CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end, CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Pfix END,  "
                    + "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN 0 ELSE ISNULL(AcSub.Vcno,0) END, "
                    +"CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType = 1 OR (Billmast.ShrinkType = 2 and Voucher.Dr <> 0) or (Billmast.ShrinkType = 3 and Voucher.Cr <> 0) THEN '' ELSE AcSub.Sfix END";
            }

            DataSet objDs;

            DataBase objDb = new DataBase();

            using (IDbConnection cnn = objDb.GetConnection())
            {
                objDs = objDb.ExecuteDataset(cnn, CommandType.Text, cmds);
            }

            return objDs;
        }



        /// <summary>
        /// Builds the multi-column day book for fromDate to toDate: each row spreads Dr and Cr over
        /// three column pairs by the line's own Account.ACACTID, CDR/CCR for '#ACACTCASH', BDR/BCR
        /// for '#ACACTBANK' and ODR/OCR for everything else, including lines with no Account row or
        /// a null ACACTID. Example: a Dr 500 line whose account has '#ACACTBANK' gives BDR 500 with
        /// CDR and ODR 0; with a null ACACTID the same line gives ODR 500, because the simple CASE
        /// never matches null and ISNULL turns it into '' for the ODR test.
        /// </summary>
        public DataSet getMultiColumnDayBook(string fromDate, string toDate, string locId, string secId, string condiString, string orderString)
        {
            // Same '#ALL' handling as in getDayBookOLd: each filter is skipped for '#ALL',
            // otherwise its escaped value is compared with Billmast.LocId or Billmast.SecId.
            string locSecString = "1=1";
            if (locId != "#ALL")
            {
                locSecString = "Billmast.LocId ='" + EscapeSqlValue(locId) + "'";
            }
            if (secId != "#ALL")
            {
                locSecString = locSecString + " AND Billmast.SecId ='" + EscapeSqlValue(secId) + "'";
            }

            // As in getDayBookOLd, this text follows every joined table name except voucher.
            string noLock = Settings.dbNoLockString;
            DataBase objDb = new DataBase();
            // Collapsing depends only on Billmast.ShrinkType: any nonzero value blanks voucher id,
            // prefix, narration, bill id, bill number, sub-account and remark columns and turns
            // ACHEADID into AcMastId; ACSUBID is AcMastId for 1, AcHeadId for 2 and AcSubId
            // otherwise, and only 1 shows ' As per details ' as the head prefix. Since the GROUP
            // BY also holds Dt, TNo and voucher.slno, lines with different slno stay in separate
            // rows even when collapsed. Raw shrinktype and achead.pfix are grouped too, so the
            // SELECT's head-prefix CASE is built from grouping columns only.
            string cmds = "SELECT Billmast.DT,Billmast.UN,Billmast.UC,Billmast.TNo,BillAdd.PartyBillNo,voucher.slno,voucher.ACMASTID, CASE WHEN Billmast.ShrinkType <>0 THEN voucher.ACMASTID ELSE voucher.ACHEADID "
                  + " END As ACHEADID, CASE WHEN Billmast.ShrinkType = 1 THEN voucher.AcMastId ELSE CASE WHEN BillMast.ShrinkType= 2 THEN voucher.AcHeadId ELSE voucher.AcSubId END END As ACSUBID, "
                  + " CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID  end AS VOUCHERID , "
                  + " CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE VoucherBillType.pfix  END AS ABRIVATION, CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE Narration.Narration END AS NARRATION,"
                  + " CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE Billmast.BillmastId END AS BILLMASTID, Account.ACCOUNT,Account.AccountK,  "
                  + " CASE WHEN Billmast.ShrinkType =1 THEN ' As per details '  ELSE achead.pfix END AS ACHEADPFIX, "
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END AS ACNO,"
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END AS ShortAc, CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END AS NAME , CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcMastK.NameK END AS NAMEK , "
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END AS REMARKS, CASE WHEN Billmast.ShrinkType <> 0 THEN  '' ELSE Billmast.BillNo end AS BILLNO, VoucherPreFix.Name As VcPfixName, "

                  + " SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) AS CDR, "
                  + " SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) AS CCR, "
                  + " SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTBANK' THEN VOUCHER.DR ELSE 0.00 END ) AS BDR, "
                  + " SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTBANK' THEN VOUCHER.CR ELSE 0.00 END ) AS BCR,  "
                  + " SUM(CASE WHEN ISNULL(ACCOUNT.ACACTID,'') <> '#ACACTCASH' AND   ISNULL(ACCOUNT.ACACTID,'') <> '#ACACTBANK' THEN VOUCHER.DR ELSE 0.00 END) AS ODR, "
                  + " SUM(CASE WHEN ISNULL(ACCOUNT.ACACTID,'') <> '#ACACTCASH' AND   ISNULL(ACCOUNT.ACACTID,'') <> '#ACACTBANK' THEN VOUCHER.CR ELSE 0.00 END) AS OCR  "

                  + " FROM Billmast "+noLock+" INNER JOIN voucher ON Billmast.BillmastId = voucher.BillMastId  "
                  + "  AND Voucher.R = 0  "
                  + " LEFT OUTER JOIN BillAdd "+noLock+" ON Billmast.BillmastId = BillAdd.BillmastId AND BillAdd.R = 0  "
                  + " LEFT OUTER JOIN Narration "+noLock+" ON Billmast.BillmastId = Narration.BillMastId AND Narration.R = 0  "
                  + " LEFT OUTER JOIN VoucherBillType "+noLock+" ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId AND VoucherBillType.R = 0  "
                  + " LEFT OUTER JOIN AcSub "+noLock+" ON voucher.AcSubId = AcSub.AcMastId AND AcSub.R = 0  "
                  + " LEFT OUTER JOIN AcmastK  "+noLock+" ON Acsub.AcmastId = AcmastK.AcmastId AND AcMastK.R = 0 AND AcmastK.Lang ='" + Settings.generalSetting.lang +"' "
                  + " LEFT OUTER JOIN AcHead "+noLock+" ON voucher.AcHeadId = AcHead.AcMastId AND AcHead.R = 0  "
                  + " LEFT OUTER JOIN Account "+noLock+" ON voucher.AcMastId = Account.AcMastId AND Account.R = 0  "
                  
                  + " LEFT OUTER JOIN VoucherPreFix "+noLock+" ON Voucher.PrefixId =  VoucherPreFix.VoucherPreFixid AND VoucherPreFix.R = 0  "
                  
                  + " WHERE Billmast.R = 0 AND Billmast.T = 0  " 
                  + " AND Voucher.Dt >= '" + EscapeSqlValue(fromDate) + "' AND Voucher.Dt<='" + EscapeSqlValue(toDate) + "' AND " +locSecString +
                  " GROUP BY Billmast.Dt,Billmast.TNo,voucher.slno,BillAdd.PartyBillNo,voucher.AcMastId, "
                  + " CASE WHEN Billmast.ShrinkType <>0 THEN voucher.AcMastId ELSE voucher.AcHeadId END , "
                  + " CASE WHEN Billmast.ShrinkType = 1 THEN voucher.AcMastId ELSE CASE WHEN BillMast.ShrinkType= 2 THEN voucher.AcHeadId "
                  + " ELSE voucher.AcSubId END END , "
                  + " CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID  end "
                  + "  ,  Billmast.UN,Billmast.UC,  "
                  + " CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE VoucherBillType.pfix  END ,  CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE Narration.Narration END ,  CASE WHEN Billmast.ShrinkType <>0 THEN '' ELSE Billmast.BillmastId END ,  Account.Account,Account.AccountK, "

                  + " CASE WHEN Billmast.ShrinkType =1 THEN ' as per details '  ELSE achead.pfix END , "
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END , "
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END , "
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END  ,  "
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE AcMastK.NameK END  , "
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END , "
                  + " CASE WHEN Billmast.ShrinkType <> 0 THEN  '' ELSE Billmast.BillNo end, "
                  + " VoucherPreFix.Name  "
                  + ",billmast.shrinktype,achead.pfix "

                  + " HAVING SUM(CASE ACCOUNT.ACACTID WHEN  '#ACACTCASH' THEN VOUCHER.DR ELSE 0.00 END ) +  SUM(CASE ACCOUNT.ACACTID WHEN '#ACACTCASH' THEN VOUCHER.CR ELSE 0.00 END ) + "
                  + " SUM(CASE ACCOUNT.ACACTID WHEN '#ACACTBANK' THEN VOUCHER.DR ELSE 0.00 END ) +  SUM(CASE ACCOUNT.ACACTID WHEN '#ACACTBANK' THEN VOUCHER.CR ELSE 0.00 END ) + "
                  + " SUM(CASE WHEN ISNULL(ACCOUNT.ACACTID,'') <> '#ACACTCASH' AND   ISNULL(ACCOUNT.ACACTID,'') <> '#ACACTBANK' THEN VOUCHER.DR ELSE 0.00 END) +  "
                  + " SUM(CASE WHEN ISNULL(ACCOUNT.ACACTID,'') <> '#ACACTCASH' AND   ISNULL(ACCOUNT.ACACTID,'') <> '#ACACTBANK' THEN VOUCHER.CR ELSE 0.00 END) >0 " +
                  " ORDER BY Billmast.Dt,Billmast.TNo,voucher.slno ";

            DataSet objDs;

            
            // The HAVING clause has already dropped groups whose six sums add to zero or less, and
            // rows come back sorted by Dt, TNo and slno; the connection is disposed as soon as
            // ExecuteDataset returns.
            using (IDbConnection cnn = objDb.GetConnection())
            {
                objDs = objDb.ExecuteDataset(cnn, CommandType.Text, cmds);
            }

            return objDs;
        }

        /// <summary>
        /// Doubles every single quote, so a value such as it's becomes it''s and, placed between
        /// the quotes in the SQL text, reads as one literal quote instead of ending the string;
        /// other characters pass through unchanged. A null value stays null, and C# concatenation
        /// adds nothing for null, so a null argument ends up as the empty literal ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


    }
}
