/*
 * Builds one large SQL SELECT as a string and runs it to produce a day-book report: rows from a
 * day-book view, filtered by date range, location and section, then grouped and summed. The shape
 * of the result depends on three per-row flags, AcShrinkType, VouchShrinkType and BillShrinkType.
 * When a row's flags match, CASE expressions replace its detail columns with '' or 0, so many rows
 * fall into one group and their debits and credits are added together. A configuration value
 * fetched with the user id through ConfigMastDB picks the extra grouping column and the sort keys,
 * and LocDB decides which of two views is read. The finished text is executed once through
 * DataBase, and the DataSet goes back to the caller.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    public partial class AccountDB
    {
        /// <summary>
        /// The query is assembled by appending to strWhat in this order: SELECT list, FROM, WHERE,
        /// GROUP BY, HAVING, ORDER BY. Each appended block ends with the separator the next block
        /// expects: a trailing comma while the SELECT and GROUP BY lists continue, and a leading ",
        /// " for the extra ORDER BY keys. Moving or removing a block means adjusting the commas
        /// around it, or the text will not parse.
        /// </summary>
        public DataSet getDayBook(string fromDate, string toDate, string locId, string secId, string condiString,string strUserID)
        {
            // strWhat2 holds the location and section filter that is placed after the date test.
            // Starting it at 1=1 lets the section condition be appended with a leading AND whether
            // or not a location filter was set. Example: locId "#ALL" and secId "S1" give "1=1 AND
            // SecId ='S1'".
            string strWhat, strWhat2 = "1=1";            

            // Any value other than the exact string "#ALL" is treated as a location id, and that
            // includes null. A null locId passes this test and, through the ?? "" below, becomes
            // the filter LocId =''.
            if (locId != "#ALL")
            {
                // This assignment replaces the 1=1 start rather than appending to it. Single
                // quotes in the id are doubled so the value stays inside the quoted SQL literal.
                // For example, A'B becomes 'A''B'.
                strWhat2 = "LocId ='" + (locId ?? "").Replace("'", "''") + "'";
            }         

            // The section filter does not depend on the location filter. With both set the result
            // is, for example, "LocId ='L1' AND SecId ='S1'". A null secId, like a null locId,
            // ends up as SecId =''.
            if (secId != "#ALL")
            {
                // Quoting works the same way as for the location: quotes are doubled and the value
                // is wrapped in single quotes after " AND SecId =".
                strWhat2 = strWhat2 + " AND SecId ='" + (secId ?? "").Replace("'", "''") + "'";
            }

            // The text of this setting is appended directly after the view name in the FROM
            // clause, so whatever it holds must be accepted by SQL Server in that position.
            string strTableLock = Common.Settings.dbNoLockString;

            ConfigMastDB configMastDB = new ConfigMastDB();
            // The configuration value stored under "#CM547" for this user selects the report
            // layout, referred to below as layouts 1 to 5. Values 2 to 5 add an extra selected and
            // grouped column, and each of 1 to 5 adds its own secondary sort keys. Any other value
            // gets no extra column and the sort keys of the final else branch.
            int isgroupbypno = (int)configMastDB.getConfigNByID("#CM547",strUserID);

            LocDB locDB = new LocDB();
            // A result of 1 makes the query read DayBookViewCore instead of DayBookView. The
            // lookup receives locId exactly as passed, so when the caller asks for all locations
            // it is called with "#ALL" itself.
            int iscore = locDB.getIsCore(locId);


            // The SELECT list starts here. Each CASE tests whether the row is shrunk and, if it
            // is, replaces a detail column with a fixed value so that rows differing only in that
            // detail land in one group. The widest test, called A below, matches when any of these
            // holds: AcShrinkType<>0; VouchShrinkType=1; VouchShrinkType=2 on a debit row (Dr<>0);
            // VouchShrinkType=3 on a credit row (Cr<>0); BillShrinkType 1 or 3 on a row whose
            // DescAcActId is '#ACACTCASH'; BillShrinkType 2 or 4 on any row. Under test A, UC, UN,
            // AP and VOUCHERID become '' and ACHEADID falls back to ACMASTID.
            strWhat = "SELECT DT,ACMASTID, CASE WHEN AcShrinkType<>0 " +
                "OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) " +
                " or (VouchShrinkType = 3 and Cr <> 0) " +
                 " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN '' ELSE UC END As UC, CASE WHEN AcShrinkType<>0 " +
                "OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) " +
                " or (VouchShrinkType = 3 and Cr <> 0) " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN '' ELSE UN END As UN, CASE WHEN AcShrinkType<>0 " +
                "OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) " +
                " or (VouchShrinkType = 3 and Cr <> 0) " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN '' ELSE AP END As AP, CASE WHEN AcShrinkType<>0 " +
                " OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) " +
                " or (VouchShrinkType = 3 and Cr <> 0) " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN ACMASTID ELSE ACHEADID " +
                " END As ACHEADID, " +
                "CASE WHEN AcShrinkType=1 " +
                " OR VouchShrinkType = 1 or " +
                " (AcShrinkType=0 AND VouchShrinkType = 2 and Dr <> 0) " +
                " or (AcShrinkType=0 AND VouchShrinkType = 3 and Cr <> 0) " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN AcMastId ELSE " +
                " CASE WHEN AcShrinkType=2 OR " +
                " (AcShrinkType=0 AND VouchShrinkType = 2 and Dr <> 0) " +
                " or (AcShrinkType=0 AND VouchShrinkType = 3 and Cr <> 0) " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN AcHeadId ELSE AcSubId END END AS ACSUBID, " +
                "CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 " +
                " OR (VouchShrinkType = 2 and Dr <> 0) " +
                " or (VouchShrinkType = 3 and Cr <> 0) " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN '' ELSE VOUCHERID " +
                " end AS VOUCHERID,";

            // Layouts 2 to 5 add one column at this point. The same if-chain is repeated for the
            // GROUP BY further down, and the two chains must stay in step. SQL Server rejects a
            // selected non-aggregate expression that is not also in the GROUP BY, and it does not
            // accept a grouped column that differs from the selected one.
            if (isgroupbypno == 2)
            {
                // Layout 2 keeps slno on unshrunk rows and returns 0 under test A, so all shrunk
                // rows in a day, account and voucher group still share a single slno value and
                // stay merged.
                strWhat += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 " +
                " OR (VouchShrinkType = 2 and Dr <> 0) " +
                " or (VouchShrinkType = 3 and Cr <> 0) " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN 0 ELSE slno " +
                " end  as slno ,"; 
           
            }
            else if (isgroupbypno == 3)
            {
                // Layout 3 blanks vctypeid under a narrower test, called B below: AcShrinkType<>0
                // or one of the four BillShrinkType cases, without the VouchShrinkType cases. A
                // row that is shrunk only by VouchShrinkType therefore keeps its vctypeid and is
                // still grouped per voucher type.
                strWhat += " CASE WHEN AcShrinkType<>0 " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN " +
                " '' ELSE vctypeid end AS VCTYPEID,";
            }
            else if (isgroupbypno == 4 || isgroupbypno == 5)
            {
                // Layouts 4 and 5 both add BILLTYPEPNAME, blanked under test B. They differ only
                // in the sort keys that are appended to ORDER BY at the end.
                strWhat += " CASE WHEN AcShrinkType<>0 " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN " +
                " '' ELSE BILLTYPEPNAME END AS BILLTYPEPNAME,";
            }

          // The remaining columns follow three tests. Test B (ABRIVATION, NARRATION, BILLMASTID,
          // BILLNO, BILLPFIX, BILLVCNO, BILLSFIX, MID, SecID, LocID, PhId) ignores
          // VouchShrinkType. Test C (ACNO, ShortAc, the AcSub columns, NAME, NAMEK, the PartyNo
          // and member columns) is test A with AcShrinkType limited to 1 or 2, so a row with
          // AcShrinkType 3 keeps these details. REMARKS and CqLeafNo use test A. ACCOUNT,
          // ACCOUNTK, PrintOrder and Pname are never blanked. Numeric columns get 0 instead of '',
          // and AcSubVcNo also turns null into 0 through ISNULL.
          strWhat += " CASE WHEN AcShrinkType<>0 " +
          "OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE ABRIVATION END AS ABRIVATION, " +
          "CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          "  THEN '' ELSE Narration END AS NARRATION, " +
          "CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE BillmastId END AS BILLMASTID, " +
          " ACCOUNT,ACCOUNTK,PrintOrder,Pname, " +
          " CASE WHEN AcShrinkType=1 " +
          " OR VouchShrinkType =1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN ' As per details '  ELSE ACHEADPFIX END AS ACHEADPFIX, " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE ACNO END AS ACNO, " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE ShortAc END AS ShortAc, " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0)" +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE AcSubPfix END AS AcSubPfix, " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE AcSubPzero END AS AcSubPzero, " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN 0 ELSE ISNULL(AcSubVcNo,0) END AS AcSubVcNo, " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0) OR " +
          " (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE AcSubSfix END AS AcSubSfix, " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE Name END AS NAME , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE NameK END AS NAMEK , " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE REMARKS END AS REMARKS, " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN " +
          " '' ELSE BillNo end AS BILLNO, " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN " +
          " '' ELSE BILLPFIX end AS BILLPFIX, " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN " +
          " 0 ELSE BILLVCNO end AS BILLVCNO, " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN " +
          " '' ELSE BILLSFIX end AS BILLSFIX, " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE MId end As MID, " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE SecId end As SecID, " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE LocId end As LocID, " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE PhId end As PhId, " +

          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE PartyNoPfix  end As PartyNoPfix, " +
           " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
           " OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0) " +
           " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
           " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
           " OR (BillShrinkType = 4) " +
           " THEN 0 ELSE PartyNoVcno  end As PartyNoVcno, " +
           " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
           " OR (VouchShrinkType = 2 and Dr <> 0) " +
           " or (VouchShrinkType = 3 and Cr <> 0) " +
           " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
           " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
           " OR (BillShrinkType = 4) " +
           " THEN '' ELSE PartyNoSfix  end As PartyNoSfix, " +
           " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
           " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
           " or (VouchShrinkType = 3 and Cr <> 0) " +
           " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
           " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
           " OR (BillShrinkType = 4) " +
           " THEN '' ELSE PartyNo  end As PartyNo, " +
             " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
             " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  " +
             " or (VouchShrinkType = 3 and Cr <> 0) " +
             " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 4) " +
             " THEN '' ELSE MemHdPfix  end As MemHdPfix, " +
             " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
             " OR (VouchShrinkType = 2 and Dr <> 0)" +
             " or (VouchShrinkType = 3 and Cr <> 0) " +
             " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 4) " +
             " THEN 0 ELSE MemNoVcNo  end As MemNoVcNo, " +
             " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 " +
             " OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0) " +
             " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 4) " +
             " THEN '' ELSE MemberNo  end As MemberNo, " +
             " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 " +
             " OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0) " +
             " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 4) " +
             " THEN '' ELSE CqLeafNo END AS CqLeafNo,";
            

             // SecName and SecNameK work the other way round. They are filled only for
             // BillShrinkType 3 on '#ACACTCASH' rows or for BillShrinkType 4, and are '' on every
             // other row. So only those bill-shrunk groups carry a section name, and detailed rows
             // never do.
             strWhat += " CASE WHEN (BillShrinkType = 3 " +
                " AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN Secname " +
                " ELSE '' END AS SecName, " +
                " CASE WHEN (BillShrinkType = 3 " +
               " AND DescAcActId = '#ACACTCASH') " +
               " OR (BillShrinkType = 4) " +
               " THEN SecnameK " +
               " ELSE '' END AS SecNameK, " ;


            // The amounts are the only aggregates. Each Dr and Cr is split by DescAcActId: rows
            // equal to '#ACACTCASH' go to DR and CR, and all other rows go to AJDR and AJCR.
            // Example: a group with Dr 100 on a '#ACACTCASH' row and Dr 40 on another row returns
            // DR 100.00 and AJDR 40.00. MINBILLVCNO and MAXBILLVCNO give the BILLVCNO range over
            // the bill-shrunk rows of a group, so bill numbers 101, 102 and 105 folded together
            // give 101 and 105. Any row in the group that misses the bill cases contributes 0,
            // which pulls MINBILLVCNO down to 0.
            strWhat += " SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN DR ELSE 0.00 END ) AS DR, " +
            " SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN 0.00 ELSE DR END ) AS AJDR, " +
            " SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN CR ELSE 0.00 END ) AS CR, " +
            " SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN 0.00 ELSE CR END ) AS AJCR, " +
         " MIN(CASE WHEN (BillShrinkType = 1 and DescAcActId = '#ACACTCASH') or (BillShrinkType = 2) " +
         " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
         " OR (BillShrinkType = 4) " +
         " then BILLVCNO else 0 END ) AS MINBILLVCNO, " +
         " MAX(CASE WHEN (BillShrinkType = 1 and DescAcActId = '#ACACTCASH') or (BillShrinkType = 2) " +
         " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
         " OR (BillShrinkType = 4) " +
         " then BILLVCNO else 0 END ) AS MAXBILLVCNO ";

            // The FROM clause names the view chosen through getIsCore. Either view must expose
            // every column used in the SELECT, GROUP BY and ORDER BY text, because the same text
            // is used for both.
            if (iscore == 1)
            {
                // Core locations read DayBookViewCore, with the settings text placed directly
                // after the view name.
                strWhat += " FROM DayBookViewCore " + strTableLock;
            }
            else
            {
                // Every other result of getIsCore, including 0, reads DayBookView with the same
                // text after the name.
                strWhat += " FROM DayBookView " + strTableLock;
            }


            // Both dates are compared as quoted literals with >= and <=, so both ends are
            // inclusive, and the server's conversion of these strings decides which rows match.
            // strWhat2 follows as the location and section filter. In the ACSUBID expression,
            // AcShrinkType 1 yields AcMastId. AcShrinkType 2 with VouchShrinkType 2, Dr<>0 and no
            // bill match fails the outer test, whose vouch cases need AcShrinkType 0, and yields
            // AcHeadId. AcShrinkType 0 with no vouch or bill match yields AcSubId.
            strWhat += " WHERE Dt >= '" + (fromDate ?? "").Replace("'", "''") + "' AND Dt<='" + (toDate ?? "").Replace("'", "''") + "' " +
                    " AND " + strWhat2 + " " +
                        " GROUP BY Dt,AcMastId, " +
                        " CASE WHEN AcShrinkType<>0 OR " +
                        "VouchShrinkType =1 or (VouchShrinkType = 2 and Dr <> 0) " +
                        " or (VouchShrinkType = 3 and Cr <> 0) " +
                        " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                        " OR (BillShrinkType = 2) " +
                        " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                        " OR (BillShrinkType = 4) THEN ACMASTID ELSE ACHEADID END , " +
                        "CASE WHEN AcShrinkType=1 " +
                        " OR VouchShrinkType = 1 " +
                        " OR (AcShrinkType=0 AND VouchShrinkType = 2 and Dr <> 0) " +
                        " or (AcShrinkType=0 AND VouchShrinkType = 3 and Cr <> 0) " +
                        " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                        " OR (BillShrinkType = 2) " +
                        " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                        " OR (BillShrinkType = 4) " +
                        " THEN AcMastId ELSE " +
                        " CASE WHEN AcShrinkType=2 OR " +
                        " (AcShrinkType=0 and VouchShrinkType = 2 and Dr <> 0) " +
                        " or (AcShrinkType=0 and VouchShrinkType = 3 and Cr <> 0) " +
                        " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                        " OR (BillShrinkType = 2) " +
                        " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                        " OR (BillShrinkType = 4) " +
                        " THEN AcHeadId ELSE AcSubId END END , " +
                        " CASE WHEN AcShrinkType<>0 " +
                        "OR VouchShrinkType = 1 " +
                        " OR (VouchShrinkType = 2 and Dr <> 0) " +
                        " or (VouchShrinkType = 3 and Cr <> 0) " +
                        " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                        " OR (BillShrinkType = 2) " +
                        " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                        " OR (BillShrinkType = 4) " +
                        " THEN '' ELSE VOUCHERID " +
                        " end  , " ;

            // This is the same layout choice as for the SELECT list. Each branch must group by
            // exactly the expression that its SELECT branch produced, including the CASE test, or
            // the server rejects the statement.
            if (isgroupbypno == 2)
            {
                // Layout 2 groups by the slno expression. Two unshrunk rows with different slno
                // stay apart, while every row shrunk under test A shares slno 0.
                strWhat += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 " +
                " OR (VouchShrinkType = 2 and Dr <> 0) " +
                " or (VouchShrinkType = 3 and Cr <> 0) " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN 0 ELSE slno " +
                " end  , ";

            }
            else if (isgroupbypno == 3)
            {
                // Layout 3 groups by the blanked vctypeid, matching the VCTYPEID column selected
                // above.
                strWhat += " CASE WHEN AcShrinkType<>0 " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN " +
                " '' ELSE vctypeid end,";
            }
            else if (isgroupbypno == 4 || isgroupbypno == 5)
            {
                // Layouts 4 and 5 group by the blanked BILLTYPEPNAME, matching the selected
                // column.
                strWhat += " CASE WHEN AcShrinkType<>0 " +
                " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 2) " +
                " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN " +
                " '' ELSE BILLTYPEPNAME END ,";
            }


            // These are the remaining GROUP BY expressions, in a different order from the SELECT
            // list; the order does not change the grouping. Worked example: take two debit rows on
            // the same day and account, each with AcShrinkType 0, VouchShrinkType 2 and
            // BillShrinkType 0, from different vouchers. Test A blanks VOUCHERID, UC, UN, AP,
            // REMARKS and CqLeafNo, and test C blanks ACNO and NAME. Test B keeps NARRATION and
            // BILLNO. If those kept fields match, the two rows become one row with their Dr added.
            // A credit row from the same voucher (Dr 0) misses the vouch case and stays separate.
            strWhat += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) " +
            "OR (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
            " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE UC END , " +
            "CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) " +
            "or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
            " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE UN END , " +
            " CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) " +
            "or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
            " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE AP END , " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
            " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE ABRIVATION  END ,  " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
            " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            "  THEN '' ELSE Narration END ,  " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
            " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE BillmastId END ,  " +
            " Account,AccountK,PrintOrder,Pname, " +
          " CASE WHEN AcShrinkType=1 " +
          " OR VouchShrinkType =1 " +
          " OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          " OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN ' As per details '  ELSE ACHEADPFIX END, " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE ACNO END , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE ShortAc END , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE AcSubPfix END , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN 0 ELSE ISNULL(AcSubVcNo,0) END , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE AcSubSfix END , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE Name END  ,  " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE NameK END  ,  " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE REMARKS END ,  " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN " +
          " '' ELSE BillNo end ,  " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN " +
          " '' ELSE BILLPFIX end , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE AcSubPzero END , " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN " +
          " 0 ELSE BILLVCNO end , " +
          " CASE WHEN AcShrinkType<>0 " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN " +
          " '' ELSE BILLSFIX end , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE PartyNoPfix  end , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN 0 ELSE PartyNoVcno  end , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE PartyNoSfix  end , " +
          " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
          " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
          " or (VouchShrinkType = 3 and Cr <> 0) " +
          " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
          " OR (BillShrinkType = 4) " +
          " THEN '' ELSE PartyNo end , " +
             " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
             " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  " +
             " or (VouchShrinkType = 3 and Cr <> 0) " +
             " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 4) " +
             " THEN '' ELSE MemHdPfix  end , " +
              " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
             " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)" +
             " or (VouchShrinkType = 3 and Cr <> 0) " +
             " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 4) " +
             " THEN 0 ELSE MemNoVcNo  end , " +
              " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
             " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
             " or (VouchShrinkType = 3 and Cr <> 0) " +
             " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 4) " +
             " THEN '' ELSE MemberNo  end , " +
              " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 " +
             " OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0) " +
             " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
             " OR (BillShrinkType = 4) " +
          " THEN '' ELSE CqLeafNo END ,";


            // These are the last GROUP BY items, followed by HAVING. The HAVING clause adds the
            // four amount sums and keeps a group only when the total is above 0, so a group whose
            // debits and credits are all zero is dropped. ORDER BY starts with Pname, and the
            // branches below append further sort keys after it.
            strWhat += " CASE WHEN (BillShrinkType = 3 " +
                "AND DescAcActId = '#ACACTCASH') " +
                " OR (BillShrinkType = 4) " +
                " THEN Secname ELSE '' END , " +
                " CASE WHEN (BillShrinkType = 3 " +
               "AND DescAcActId = '#ACACTCASH') " +
               " OR (BillShrinkType = 4) " +
            " THEN SecnameK ELSE '' END," +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE MId end, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE SecId End, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE LocId end, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE PhId end  " +
               " HAVING SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN DR ELSE 0.00 END ) + " +
        " SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN 0.00 ELSE DR END ) + " +
        " SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN CR ELSE 0.00 END ) +  " +
        " SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN 0.00 ELSE CR END ) > 0 " +
        " ORDER BY Pname";

        // The sort keys after Pname depend on the layout. Each ORDER BY expression here has to be
        // grouped or aggregated, so every CASE is written exactly as it appears in the GROUP BY. A
        // key such as slno, vctypeid or BILLTYPEPNAME can only be used in the layout that grouped
        // by it.
        if (isgroupbypno == 1)
        {
            // Layout 1 sorts by AcSubPfix, AcSubVcNo and AcSubSfix, then by BILLPFIX, BILLVCNO and
            // BILLSFIX, each in its blanked form. Within one Pname, shrunk rows carrying '' sort
            // ahead of rows with non-empty text.
            strWhat += ", CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE AcSubPfix END, " +
            " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN 0 ELSE ISNULL(AcSubVcNo,0) END, " +
            " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE AcSubSfix END, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE BILLPFIX end, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " 0 ELSE BILLVCNO end , " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
      " '' ELSE BILLSFIX end";
        }
        else if (isgroupbypno == 2)
        {
            // Layout 2 sorts by the three bill fields, then by slno, which is 0 for rows shrunk
            // under test A.
            strWhat += ", CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE BILLPFIX end, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " 0 ELSE BILLVCNO end , " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE BILLSFIX end, " +
            " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 " +
            " OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN 0 ELSE slno " +
            " end";
        }
        else if (isgroupbypno == 3)
        {
            // Layout 3 sorts by vctypeid first, then by the AcSub fields, then by the bill fields,
            // so rows of one voucher type are listed together within each Pname.
            strWhat += ", CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE vctypeid end, " +
            " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE AcSubPfix END, " +
            " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN 0 ELSE ISNULL(AcSubVcNo,0) END, " +
            " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE AcSubSfix END, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE BILLPFIX end, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " 0 ELSE BILLVCNO end , " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
      " '' ELSE BILLSFIX end";
        }
        else if (isgroupbypno == 4)
        {
            // Layout 4 sorts by BILLTYPEPNAME, then by the bill prefix, number and suffix.
            strWhat += ", CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE BILLTYPEPNAME END, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE BILLPFIX end, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " 0 ELSE BILLVCNO end , " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
      " '' ELSE BILLSFIX end";
        }
        else if (isgroupbypno == 5)
        {
            // Layout 5 sorts by BILLTYPEPNAME and then by the aggregates SUM(CR) and SUM(DR) of
            // each group, in that order. It has no bill or AcSub keys.
            strWhat += ", CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
        " THEN '' ELSE BILLTYPEPNAME END," +
        "SUM(CR),SUM(DR)";
        }
        else
        {
            // Any other layout value sorts by the bill fields first and then by the AcSub fields,
            // the reverse of the order used by layout 1.
            strWhat += ", CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE BILLPFIX end, " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " 0 ELSE BILLVCNO end , " +
            " CASE WHEN AcShrinkType<>0 " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN " +
            " '' ELSE BILLSFIX end, " +
            " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE AcSubPfix END, " +
            " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN 0 ELSE ISNULL(AcSubVcNo,0) END, " +
            " CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 " +
            " OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0) " +
            " or (VouchShrinkType = 3 and Cr <> 0) " +
            " OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 2) " +
          "  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') " +
            " OR (BillShrinkType = 4) " +
            " THEN '' ELSE AcSubSfix END";
        }

            // The query text is complete at this point. It runs as a single CommandType.Text
            // command with no parameters, because every value was placed into the text above.
            DataBase dataBase = new DataBase();
            DataSet ds;
            // The connection comes from DataBase.GetConnection and is disposed when the using
            // block ends, after ExecuteDataset has returned the filled DataSet.
            using (System.Data.IDbConnection connection = dataBase.GetConnection())
            {
                ds = dataBase.ExecuteDataset(connection, CommandType.Text, strWhat);
            }
            // The columns come in SELECT-list order, so the layout's extra column (slno, VCTYPEID
            // or BILLTYPEPNAME) sits between VOUCHERID and ABRIVATION. Code that reads columns by
            // position has to allow for it.
            return ds;
        }
    }
}
