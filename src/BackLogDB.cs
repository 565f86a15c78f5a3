/*
 * Reads log rows from a companion database, named after the current connection's database with
 * "_P" appended, and joins them to the MenuItem and AppUser tables of the current database.
 * getBackLogList passes an always-true condition to getBackLogLstByCondi. That method rewrites the
 * caller's BACKLOG. references to the fully qualified table name before appending the condition to
 * its query. getMenuItemListFromBacklog lists the menu items that have log rows. Each call opens
 * and disposes its own connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using Common;
using DataAccess;


namespace DataAccess
{
    public class BackLogDB
    {
        public BackLogDB() { }
        public DataSet getBackLogList()
        {
            // "1=1" keeps the WHERE clause valid when no filter is wanted, because the condition
            // is always followed by " AND ..." in the query.
            return(this.getBackLogLstByCondi("1=1"));
        }
        public DataSet getBackLogLstByCondi(string condiStr)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                try
                {
                    // For a database named Main and a Settings.dbFuncPfix of X, the prefix becomes
                    // "Main_P.X" and the table is then referenced as "Main_P.XBackLog".
                    string strDBName = cn.Database.ToString() + "_P";
                    strDBName = strDBName + "." + Settings.dbFuncPfix;

                    // The match ignores case and needs a word boundary, so "backlog.uid = 3"
                    // becomes "Main_P.XBackLog.uid = 3" while "MyBackLog.uid" is left alone.
                    condiStr = Regex.Replace(condiStr, @"\bBACKLOG\.", strDBName + "BackLog.", RegexOptions.IgnoreCase);

                    // Only log rows whose R and T are 0 and that have a matching MenuItem and
                    // AppUser row (also with R and T 0) are returned, newest EDT first. LogType is
                    // 'Delete' when LogFlag is 1 and 'Modification' for every other value, NULL
                    // included.
                    string strSql = "SELECT " + strDBName + "BackLog.BackLogId," + strDBName + "BackLog.FactId," + strDBName + "BackLog.mid," + strDBName + "BackLog.uid," +
                                    strDBName + "BackLog.LogDesc," + strDBName + "BackLog.CDt," + strDBName + "BackLog.LocId," + strDBName + "BackLog.xmlDs,"
                                    + strDBName + "BackLog.EDT, " + strDBName + "BackLog.LogDesc +"
                                    + strDBName + "BackLog.FactId AS IdLogDesc,BackLog.LogFlag, BackLog.BID, +MenuItem.MenuName "
                                    + " ,AppUser.AppUserName, LogType = case " + strDBName + "BackLog.LogFlag when 1 then 'Delete' else 'Modification' end "
                                    + "FROM " + strDBName + " BackLog "
                                    + "INNER JOIN MenuItem ON " + strDBName + "BackLog.mid = MenuItem.MenuItemID AND MenuItem.R = 0 AND MenuItem.T = 0 "
                                    + "INNER JOIN AppUser ON " + strDBName + "BackLog.uid = AppUser.AppUserID AND AppUser.R = 0 AND AppUser.T = 0 "
                                    + "WHERE   "
                                    + condiStr
                                    + " AND "
                                    + " (" + strDBName + "BackLog.R = 0) AND (" + strDBName + "BackLog.T = 0)"
                                    + " ORDER BY " + strDBName + "BackLog.EDT DESC";
                    return db.ExecuteDataset(cn, CommandType.Text, strSql);
                }
                catch (Exception ex)
                {
                    string errMsg = ex.Message;
                    // Any failure is turned into a null result, so callers must check for null
                    // before using the DataSet.
                    return null;
                }
            }
        }

        public DataSet getMenuItemListFromBacklog()
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                try
                {
                    string strDBName = cn.Database.ToString() + "_P";

                    // DISTINCT gives one row per menu item, however many log rows point at it; no
                    // R or T filter is applied to the log rows here.
                    string strSql = " select distinct MenuItem.MenuItemID,MenuItem.MenuName from "+ strDBName + ".dbo.backlog " 
                    +" INNER JOIN MenuItem ON "+ strDBName +".dbo.BackLog.mid = MenuItem.MenuItemID AND MenuItem.R = 0 "
                    +" AND MenuItem.T = 0 ";

                    return db.ExecuteDataset(cn, CommandType.Text, strSql);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
    }

}
