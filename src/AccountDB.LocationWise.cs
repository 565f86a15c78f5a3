/*
 * Builds read-only report queries over accounts and their locations or sections, and looks up
 * single values for one account. Most methods compose SQL text by inserting values escaped with
 * sqlLiteral, and call per-row balance functions whose names start with Settings.dbFuncPfix. Each
 * query runs through a new DataBase object on a connection that the using block disposes once the
 * result is returned. Overloads without a year-start argument pass
 * Settings.locationInfo.yearStartDt. In the methods that test for it, the "#ALL" marker means no
 * filter: it becomes a null procedure parameter, or its WHERE clause is left out.
 */
using System;
using System.Data;

using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Common;
using System.Xml.XPath;

namespace DataAccess
{
public partial class AccountDB
{

   
    /// <summary>
    /// Uses the current location's year start date as the year start argument.
    /// </summary>
    public DataSet getLedgerLocationwise(string CondiString, string strFromDate ,string toDate,string strLocID,string strSecID)
    {
        return getLedgerLocationwise(CondiString, strFromDate, toDate, strLocID, strSecID, Settings.locationInfo.yearStartDt);
    }
    /// <summary>
    /// CondiString is appended after WHERE exactly as given, so the caller must pass a complete SQL
    /// condition, including any quoting its values need.
    /// </summary>
    public DataSet getLedgerLocationwise(string CondiString, string strFromDate, string toDate, string strLocID, string strSecID, string strYrStartDt)
    {
        DataBase dataBase = new DataBase();

        // Each account row gets four columns. OpBAL is the opening balance at strFromDate, counted
        // from the year start. CrBAL and DrBAL are credit and debit totals from strFromDate to
        // toDate. BAL is the closing balance at toDate. ISNULL turns a null function result into
        // 0.
        string sqlCommand = " SELECT Account.AcMastId , Account.Account,Account.AcParentPrintOrder, Account.PrintOrder,Account.Pname , " +
                            " ISNULL(" + Settings.dbFuncPfix + "AcOpBal(Account.AcmastId,'" + sqlLiteral(strFromDate) + "','" + sqlLiteral(strYrStartDt) + "','" + sqlLiteral(strLocID) + "','" + sqlLiteral(strSecID) + "' ),0) AS OpBAL ," +

                            " ISNULL(" + Settings.dbFuncPfix + "CrBal(Account.AcmastId,'" + sqlLiteral(strFromDate) + "','" + sqlLiteral(toDate) + "','" + sqlLiteral(strLocID) + "','" + sqlLiteral(strSecID) + "' ),0) AS CrBAL ," +

                            " ISNULL(" + Settings.dbFuncPfix + "DrBal(Account.AcmastId,'" + sqlLiteral(strFromDate) + "','" + sqlLiteral(toDate) + "','" + sqlLiteral(strLocID) + "','" + sqlLiteral(strSecID) + "' ),0) AS DrBAL ," +

                            " ISNULL(" + Settings.dbFuncPfix + "AcCLBal(Account.AcmastId,'" + sqlLiteral(toDate) + "','" + sqlLiteral(strYrStartDt) + "','" + sqlLiteral(strLocID) + "','" + sqlLiteral(strSecID) + "' ),0) AS BAL " +


                            " FROM Account " + Settings.dbNoLockString + "   Where " + CondiString;
        // The DataSet is built before the connection is disposed on return.
        using (IDbConnection connection = dataBase.GetConnection())
        {
            return (dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand));
        }
    }
    public string getHomeLocIdByAcMastId(string strAcMastID)
    {
        DataBase dataBase = new DataBase();

        // The id is quoted after escaping, so an id such as "A'1" is sent as 'A''1'.
        string sqlCommand = " SELECT  HomeLocId FROM Acextra " + Settings.dbNoLockString + "   Where  r = 0 and t = 0 and AcMastId = '" + sqlLiteral(strAcMastID) + "'";

        using (IDbConnection connection = dataBase.GetConnection())
        {
            // ExecuteScalar returns null when no row matches, which gives an empty string here. A
            // DBNull value is not null, and its ToString also gives an empty string.
            object ackHomelocId = dataBase.ExecuteScalar(connection, CommandType.Text, sqlCommand);
            if (ackHomelocId != null)
            {
                return ackHomelocId.ToString();
            }
        }
        return string.Empty;
    }
    public string getLnsCalcTmpId(string acmastID)
    {
        string sqlCommand = "SELECT LnsCalcTmpId FROM Account WHERE Account.acmastid ='" + sqlLiteral(acmastID) + "'";
        object lnsCalTmpId;
        DataBase dataBase = new DataBase();
        using (IDbConnection con = dataBase.GetConnection())
        {
            // The scalar is held in a local, so the null check can run after the connection is
            // disposed.
            lnsCalTmpId = dataBase.ExecuteScalar(con, CommandType.Text, sqlCommand);
        }
        if (lnsCalTmpId != null)
        {
            return lnsCalTmpId.ToString();
        }
        return string.Empty;
    }

    public DataSet getAllAccountList()
    {
        DataBase dataBase = new DataBase();
        DataSet returnDataSet ;

        // Lists AcMast rows with R = 0 and a Type other than 3, sorted by account name.
        string sqlCommand = " SELECT AcMast.AcMastId,AcMast.Account,AcMast.LinkSub,AcMast.HasSubAc " +
                            " FROM AcMast " + Settings.dbNoLockString + "  WHERE AcMast.R = 0 and AcMast.Type<>3  ORDER BY AcMast.Account ";
        using (IDbConnection connection = dataBase.GetConnection())
        {
            returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
            return returnDataSet;
        }
    }
    public DataSet getRandDOpClandFinStarttoToDt(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string condiString, string orderSting)
    {
        return getRandDOpClandFinStarttoToDt(fromDate, toDate, strLocation, strSubLocation, parentId, condiString, orderSting, Settings.locationInfo.yearStartDt);
    }

    /// <summary>
    /// Dates are bound as DbType.DateTime parameters rather than inserted into SQL text, so no
    /// escaping is needed here.
    /// </summary>
    public DataSet getRandDOpClandFinStarttoToDt(string fromDate, string toDate, string strLocation, string strSubLocation, string parentId, string condiString,string orderSting,string strYrStartDt)
    {
        DataBase dataBase = new DataBase();
        // "#ALL" for location or sub-location, and an empty parentId, are sent as null parameters
        // instead of the marker or the empty text.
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
        DataSet returnDataSet;

        using (IDbConnection connection = dataBase.GetConnection())
        {
            // The command comes from the DataBase helper. Its type is set explicitly before the
            // six parameters are added.
            DbCommand dbCommand = dataBase.getStoredProcCommand("[getRandDOpClandFinStarttoToDt]");
            dbCommand.CommandType = CommandType.StoredProcedure;
            dataBase.addInParameter(dbCommand, "@fDate", DbType.DateTime, fromDate);
            dataBase.addInParameter(dbCommand, "@tDate", DbType.DateTime, toDate);
            dataBase.addInParameter(dbCommand, "@yearStart", DbType.DateTime, strYrStartDt);
            dataBase.addInParameter(dbCommand, "@locId", DbType.String, strLocation);
            dataBase.addInParameter(dbCommand, "@secId", DbType.String, strSubLocation);
            dataBase.addInParameter(dbCommand, "@parentId", DbType.String, parentId);
            returnDataSet = dataBase.ExecuteDataset(connection, dbCommand);

            return returnDataSet;
        }
    }
    public void fillDS(DataSet ds)
    {

    }

    public DataSet getLocWiseBalance(string acmastID, string toDt, string secID)
    {
        return getLocWiseBalance(acmastID, toDt, secID, Settings.locationInfo.yearStartDt);
    }
     public DataSet getLocWiseBalance(string acmastID, string toDt, string secID, string strYrStartDt)
    {
        // toDt is normalised by Utility.CleanDate before it is inserted into the query.
        toDt = Utility.CleanDate(toDt);

        // Returns one row per location (IsLoc = 1, R and T 0), with its LocSecK name and ordered
        // by BrPfix. CLBAL is AcClBal for the given account at toDt, using each row's own LocSecId
        // as the location argument and secID as the section argument.
        string sqlCommand = "SELECT LocSec.LocSecId, LocSec.name AS LocName, LocSec.BrPfix, LocSecK.Namek AS LocNameK, " +
            " ISNULL(" + Settings.dbFuncPfix + "AcClBal('" + sqlLiteral(acmastID) + "','" + sqlLiteral(toDt) + "','" + sqlLiteral(strYrStartDt) + "',LocSec.LocSecId,'" + sqlLiteral(secID) + "'),0) AS CLBAL " +
            " FROM LocSec " + Settings.dbNoLockString + " INNER JOIN LocSecK " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID " +
            " WHERE LocSec.IsLoc = 1 AND LocSec.R =0 AND LocSec.T = 0 ORDER BY LocSec.BrPfix";
        DataSet returnDataSet;
        DataBase dataBase = new DataBase();
        using (IDbConnection connection = dataBase.GetConnection())
        {
            returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
            return returnDataSet;
        }
    }

    /// <summary>
    /// This method has no defaulting overload, so the caller always supplies the year start.
    /// </summary>
    public DataSet getSecWiseBalance(string acmastID, string yearstartdt , string toDt,string locid, string secID)
    {
        toDt = Utility.CleanDate(toDt);

        // Mirrors getLocWiseBalance with the roles swapped: locid is fixed, and each LocSec row's
        // id is passed as the section argument. No IsLoc filter is applied, so every LocSec row
        // with R and T 0 is listed.
        string sqlCommand = "SELECT LocSec.LocSecId, LocSec.name AS LocName, LocSec.BrPfix, LocSecK.Namek AS LocNameK, " +
                        " ISNULL(" + Settings.dbFuncPfix + "AcClBal('" + sqlLiteral(acmastID) + "','" + sqlLiteral(toDt) + "','" + sqlLiteral(yearstartdt) + "','" + sqlLiteral(locid) + "'," + " LocSec.LocSecId  ),0) AS clBAL " +
                        " FROM LocSec " + Settings.dbNoLockString + " INNER JOIN LocSecK " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID " +
                        " WHERE LocSec.R =0 AND LocSec.T = 0 ORDER BY LocSec.BrPfix";
        DataSet returnDataSet;
        DataBase dataBase = new DataBase();
        using (IDbConnection connection = dataBase.GetConnection())
        {
            returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
            return returnDataSet;
        }
    }


    public DataSet getLocWiseRandDWithOp(string acmastID, string fdate, string tDate,string secID)
    {
        return getLocWiseRandDWithOp(acmastID, fdate, tDate, secID,Settings.locationInfo.yearStartDt);
    }
    public DataSet getLocWiseRandDWithOp(string acmastID, string fdate, string tDate, string secID,string strYrStartDt)
    {


        // The subquery sums AcSum CR and DR for the account between fdate and tDate, both
        // inclusive, grouped by LocId. It is left open so the optional section filter can be added
        // before GROUP BY. The LEFT OUTER JOIN keeps locations with no AcSum rows, and ISNULL
        // shows their CR and DR as 0.
        string sqlCommand = "SELECT LocSec.LocSecId, LocSec.name AS LocName, LocSec.BrPfix, LocSecK.Namek AS LocNameK, " +
                           " ISNULL(" + Settings.dbFuncPfix + "AcOpBal('" + sqlLiteral(acmastID) + "','" + sqlLiteral(fdate) + "','" + sqlLiteral(strYrStartDt) + "',LocSec.LocSecId ,'" + sqlLiteral(secID) + "'),0) AS OPBAL, " +
                           " ISNULL(TOTCRDR.CR,0) AS CR,ISNULL(TOTCRDR.DR,0) AS DR" +
                           " FROM LocSec " + Settings.dbNoLockString + " INNER JOIN LocSecK " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID " +
                           " LEFT OUTER JOIN " +
                           " (SELECT AcSum.LocId,SUM(AcSum.CR) AS CR,SUM(AcSum.DR) AS DR " +
                           " FROM AcSum " + Settings.dbNoLockString + " WHERE AcSum.AcmastId ='" + sqlLiteral(acmastID) + "' AND AcSum.DT >='" + sqlLiteral(fdate) + "' AND AcSum.DT <='" + sqlLiteral(tDate) + "'";
        // Only a value other than "#ALL" restricts AcSum to one SecId. AcOpBal above still
        // receives secID exactly as passed.
        if (secID != "#ALL")
        {
            sqlCommand = sqlCommand + " AND AcSum.SecId ='" + sqlLiteral(secID) + "'";
        }
        // This closes the subquery and joins its totals to each location by LocId.
        sqlCommand = sqlCommand + " GROUP BY acsum.LocId) AS TOTCRDR ON LocSec.LocSecId = TOTCRDR.LocID " +
                   " WHERE LocSec.IsLoc = 1 AND LocSec.R =0 AND LocSec.T = 0 ORDER BY LocSec.BrPfix";

        DataSet returnDataSet;
        DataBase dataBase = new DataBase();
        using (IDbConnection connection = dataBase.GetConnection())
        {
            returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
            return returnDataSet;
        }
    }


    public DataSet getSecWiseRandDWithOp(string acmastID, string yearstartdt, string fdate, string tDate,string locid, string secID)
     {


         // Has the same shape as getLocWiseRandDWithOp, but sums are grouped by secid, and AcOpBal
         // receives locid as the location and each row's LocSecId as the section.
         string sqlCommand = "SELECT LocSec.LocSecId, LocSec.name AS LocName, LocSec.BrPfix, LocSecK.Namek AS LocNameK, " +
                            " ISNULL(" + Settings.dbFuncPfix + "AcOpBal('" + sqlLiteral(acmastID) + "','" + sqlLiteral(fdate) + "','" + sqlLiteral(yearstartdt) + "','" + sqlLiteral(locid) + "'," + " LocSec.LocSecId  ),0) AS OPBAL, " +
                            " ISNULL(TOTCRDR.CR,0) AS CR,ISNULL(TOTCRDR.DR,0) AS DR" +
                            " FROM LocSec " + Settings.dbNoLockString + " INNER JOIN LocSecK " + Settings.dbNoLockString + " ON LocSec.LocSecId = LocSecK.LocSecID " +
                            " LEFT OUTER JOIN " +
                            " (SELECT AcSum.secid,SUM(AcSum.CR) AS CR,SUM(AcSum.DR) AS DR " +
                            " FROM AcSum " + Settings.dbNoLockString + " WHERE AcSum.AcmastId ='" + sqlLiteral(acmastID) + "' AND AcSum.DT >='" + sqlLiteral(fdate) + "' AND AcSum.DT <='" + sqlLiteral(tDate) + "'";
         // Each filter is added on its own. For example, locid "#ALL" with secID "S1" adds only
         // the SecId condition.
         if (secID != "#ALL")
         {
             sqlCommand = sqlCommand + " AND AcSum.SecId ='" + sqlLiteral(secID) + "'";
         }
         if (locid != "#ALL")
         {
             sqlCommand = sqlCommand + " AND AcSum.locId ='" + sqlLiteral(locid) + "'";
         }

         // Closes the subquery and joins its totals on LocSecId = secID. No IsLoc filter is
         // applied to the outer rows.
         sqlCommand = sqlCommand + " GROUP BY acsum.secId) AS TOTCRDR ON LocSec.LocSecId = TOTCRDR.secID " +
                    " WHERE  LocSec.R =0 AND LocSec.T = 0 ORDER BY LocSec.BrPfix";

             
         DataSet returnDataSet;
         DataBase dataBase = new DataBase();
         using (IDbConnection connection = dataBase.GetConnection())
         {
             returnDataSet = dataBase.ExecuteDataset(connection, CommandType.Text, sqlCommand);
             return returnDataSet;
         }
     }

public string getTaxActID(string acmastID)
    {
        string sqlCommand = "SELECT TaxActId FROM Account " + Settings.dbNoLockString + " WHERE AcmastId ='" + sqlLiteral(acmastID) + "'";
        object taxactid;
        DataBase dataBase = new DataBase();
        using (IDbConnection con = dataBase.GetConnection())
        {
            taxactid = dataBase.ExecuteScalar(con, CommandType.Text, sqlCommand);
            // The result is checked while the connection is still open. No row gives an empty
            // string, as in the other scalar lookups.
            if (taxactid != null)
            {
                return taxactid.ToString();
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Doubles every single quote so the value can sit between quotes in SQL text, for example
    /// "a'b" becomes "a''b". Null stays null, and string concatenation then inserts it as empty
    /// text, giving ''.
    /// </summary>
    private static string sqlLiteral(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

}
}
