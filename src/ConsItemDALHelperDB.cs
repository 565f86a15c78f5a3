using System;
using System.Data;
using Common;
using System.Windows.Forms;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
namespace DataAccess
{
    /// <summary>
    /// Lookups of consolidated items (Type 2) that are not removed (R = 0).
    /// </summary>
    public class ConsItemDALHelperDB
    {
        #region - - -  Constructors - - -
        public ConsItemDALHelperDB()
        { }
        #endregion

        #region - - - Common  - - - 
        /// <summary>
        /// To return the Data set having details of the item with the passed 
        /// itempCodeORName
        /// </summary>
        /// <param name="itCodeORName"></param>
        /// <returns></returns>
        public DataSet getCNIdItemNameByCodeORItname(string itCodeORName)
        {
            DataBase db = new DataBase();
            DataSet ds = new DataSet();
            string selString = "SELECT  ConsItemID, " + TableFieldNames.ItName + ", " + TableFieldNames.CitCode + " " +
                                                "FROM " + Tables.ConsItem + " " + Settings.dbNoLockString + " " +
                                                "WHERE (R = 0) AND (T = 0) " +
                                                "AND (" + TableFieldNames.Type + " = 2) ";
            using (IDbConnection con = db.GetConnection())
            {
                // An exact code match is tried first; the exact name is searched only when no code
                // matches. An empty string runs no query and returns a DataSet with no tables.
                // Null is not treated as empty and is searched as ''.
                if (itCodeORName != string.Empty)
                {
                    ds = db.ExecuteDataset(con, CommandType.Text, selString + " AND " + TableFieldNames.CitCode + " ='" + escapeSql(itCodeORName) + "'");
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        ds = db.ExecuteDataset(con, CommandType.Text, selString + " AND " + TableFieldNames.ItName + " = '" + escapeSql(itCodeORName) + "'");
                    }
                }
            }
            return ds;

        }

        /// <summary>
        /// To return the Consolidated Item details of the items with passed 
        /// itemCodeORName.
        /// This will return the item details if the code ot name is match 
        /// else it will return all the consolidated items
        /// </summary>
        /// <param name="itCodeOrName">Passed item code or name</param>
        /// <returns>dataset</returns>
        public DataSet getCNItemListByCodeOrItName(string itCodeOrName, out string citCodeORitName)
        {
            // Unlike getCNIdItemNameByCodeORItname, this tries a name prefix first and then a code
            // prefix. The out value names which one matched, and stays empty when the full list is
            // returned.
            citCodeORitName = string.Empty;
            DataSet ds = new DataSet();
            if (itCodeOrName != string.Empty)
            {
                citCodeORitName = EnumPhieldType.ITNAME.ToString();
                ds = getCNItemListByName(itCodeOrName);
                if (ds.Tables[0].Rows.Count == 0)
                {
                    ds = getCNItemListByCode(itCodeOrName);
                    citCodeORitName = EnumPhieldType.CITCODE.ToString();
                }

            }
            // This also covers both prefix searches coming back empty. The fallback is every
            // active item (T = 0), with the out value reset to empty.
            if (itCodeOrName == string.Empty || ds.Tables[0].Rows.Count == 0)
            {
                ds = getCNItemList(0);
                citCodeORitName = string.Empty;
            }
            return ds;
        }
        /// <summary>
        /// To get the details of the consolidated items with the passed item code
        /// </summary>
        /// <param name="paraCode">Passed item code</param>
        /// <returns>dataset</returns>
        private DataSet getCNItemListByCode(string paraCode)
        {
            DataBase db = new DataBase();
            
            string selectString = "SELECT CitCode, " + TableFieldNames.ItName + ", " +
                                "ConsItemID, ItParentId " +
                                "FROM " + Tables.ConsItem + " " + Settings.dbNoLockString + " " +
                                "WHERE " + TableFieldNames.Type + " = 2 " +
                                "AND R = 0 AND T = 0 " +
                                "AND " + TableFieldNames.CitCode + " LIKE '" + escapeSql(paraCode) + "%'";


            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }

            return ds;
        }
        /// <summary>
        /// To get the details of the consolidated items for given active state
        /// </summary>
        /// <param name="T">Active state (0 for active and 1 for inactive)</param>
        /// <returns>dataset</returns>
        private DataSet getCNItemList(int T)
        {
            DataBase db = new DataBase();
            
            string selectString = "SELECT ConsItemID,CitCode," + TableFieldNames.ItName + ", " +
                                        "ItParentId " +
                                        "FROM " + Tables.ConsItem + " " + Settings.dbNoLockString + " " +
                                        "WHERE " + TableFieldNames.Type + "=2 AND R=0 " +
                                        "AND " + TableFieldNames.T + "= " + T;


            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;
        }
        /// <summary>
        /// To get the details of item with the passed id
        /// </summary>
        /// <param name="consItemID">Passed consitem id</param>
        /// <returns>dataset</returns>
        public DataSet getByConsItemID(string consItemID)
        {
            DataBase db = new DataBase();
            
            DataSet ds;
            string selectString = "SELECT " +
                        Tables.ConsItem + ".* " +
                        "FROM ConsItem " + Settings.dbNoLockString + " " +
                        "WHERE (R = 0) AND (T = 0) " +
                        "AND ConsItemId = '" + escapeSql(consItemID) + "'";
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;
        }

        /// <summary>
        /// To get the details of consolidated items with matching passed name
        /// </summary>
        /// <param name="paraName">Name of the item to search</param>
        /// <returns>dataset</returns>
        private DataSet getCNItemListByName(string paraName)
        {
            DataBase db = new DataBase();
            
            string selectString = @" SELECT ConsItem.CitCode,ConsItem.ItName,ConsItem.ConsItemId,ConsItem.ItParentId " +
                                    " FROM ConsItem " + Settings.dbNoLockString + " " +
                                    " where ConsItem.type=2  and " +
                                    "ConsItem.R=0 and ConsItem.T=0 and ConsItem.ItName like '" + escapeSql(paraName) + "%'";

            DataSet ds;
            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, selectString);
            }
            return ds;
        }

        /// <summary>
        /// Doubles single quotes so the value can be placed inside a SQL string literal.
        /// </summary>
        private static string escapeSql(string value)
        {
            // Null is passed through unchanged. For example, "it's" becomes "it''s".
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion
    }
}
