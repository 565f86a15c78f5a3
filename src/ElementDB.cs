/*
 * Queries the Element table and works out which ElementAc account applies to a given account.
 * Every method opens its own connection via DataBase, builds SQL text and adds
 * Settings.dbNoLockString after table names. getElementAccount falls back from the exact AcMastID
 * to the account's AcActId and then to its AcSuperID, getting those IDs from AccountDB.
 * getAcElementListByVoAcmastID falls back to one fixed element when nothing matches.
 */
using System.Data;
using Common;

namespace DataAccess
{
    public class ElementDB
    {
        public DataSet getElementList(string condition)
        {
            // Passing null makes the other overload use its default order.
            return getElementList(condition, null);
        }
        public DataSet getElementList(string condition, string orderString)
        {
            // A null or empty order falls back to the highest ElementOrd first; condition is
            // required because it follows AND directly.
            if (orderString == null || orderString == string.Empty)
            {
                orderString = "ElementOrd DESC";
            }
            string strSql = "SELECT ElementID,ElementName,ElementOrd FROM Element "+
                            Settings.dbNoLockString+" WHERE R = 0 AND T = 0 AND " + condition + " Order by "+orderString ;
            DataSet dsResult;
             DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
        }
        public DataSet getAcElementList(string acmastID, string elementID, string elementFilterString)
        {
            return getAcElementList(acmastID, elementID, elementFilterString, null);
        }
        public DataSet getAcElementList(string acmastID, string elementID, string elementFilterString, string orderstring)
        {
           
            string strSql = " SELECT ElementID,ElementType,ElementOrd, ElementName ," +
            Settings.dbFuncPfix+"getIsElementexclude('" + acmastID + "',ElementID) AS IsExclude " +
                            " FROM Element "+Settings.dbNoLockString+" WHERE " + 
                            elementFilterString + " AND R = 0 AND T = 0 ";
            // A null elementID returns all elements that pass the filter; any other value, even an
            // empty one, narrows the result to that ID.
            if (elementID != null)
            {
                strSql = strSql + " AND ElementID ='" + elementID + "'";
            }
            if (orderstring == null || orderstring == string.Empty)
            {
                orderstring = "ElementOrd DESC";
            }
            strSql = strSql + " Order by " + orderstring;
            DataSet dsResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return dsResult;
        }
        public string getElementAccount(string acmastID, string elementID)
        {
            // This base query is reused up to three times, each time with a different key column
            // appended.
            string strSql = "SELECT VoAcmastID FROM ElementAc " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND "+
                            " ElementID ='" + elementID + "'";
            object objResult;
             DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                objResult = dataBase.ExecuteScalar(conn, CommandType.Text, strSql + " AND AcMastID ='" + acmastID + "'");
                // Fallback order is the exact AcMastID, then the AcActId from AccountDB, then the
                // AcSuperID, and each later query runs only if the earlier one found no row.
                // Example: no row exists for account X, but X has AcActId Y and Y has a row, so
                // Y's VoAcmastID is returned and AcSuperID is never read.
                if (objResult == null)
                {
                    AccountDB accountDB = new AccountDB();
                    string strActId = accountDB.getAcActIdByID(acmastID);
                    if (strActId != null && strActId != string.Empty)
                    {
                        objResult = dataBase.ExecuteScalar(conn, CommandType.Text, strSql + " AND AcActId ='" + strActId + "'");
                    }
                    if (objResult == null)
                    {
                        string strAcSuperId = accountDB.getAcSuperIDByID(acmastID);
                        if (strAcSuperId != null && strAcSuperId != string.Empty)
                        {
                            objResult = dataBase.ExecuteScalar(conn, CommandType.Text, strSql + " AND AcSuperID ='" + strAcSuperId + "'");
                        }
                    }
                }
            }
            // If no level matches, the result is an empty string.
            if (objResult != null)
            {
                return objResult.ToString();
            }
            return string.Empty;
        }
        public DataSet getAcElementListByVoAcmastID(string acmastID)
        {
            string strSql = "SELECT Element.ElementID, Element.ElementName FROM Element " + Settings.dbNoLockString + " INNER JOIN ElementAc " +
                            Settings.dbNoLockString + " ON Element.ElementID = ElementAc.ElementID " +
                            " WHERE Element.R = 0 AND Element.T = 0 AND ElementAc.R = 0 AND ElementAc.T = 0";
            DataSet dsResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql + " AND ElementAc.VoAcMastID ='" + acmastID + "'");
                // When no element is linked to the account, the result is replaced by the Element
                // row with ID '#OTHER-CH', if such a live row exists.
                if (dsResult.Tables[0].Rows.Count == 0 && dsResult.Tables[0].Rows.Count == 0)
                {
                    strSql = "SELECT ElementID, ElementName FROM Element WHERE R = 0 AND T = 0 " +
                             " AND ElementID = '#OTHER-CH'";
                    dsResult = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
                }
            }
            return dsResult;
        }
        public string getElementType(string elementID)
        {
            string strSql = "SELECT ElementType FROM Element " + Settings.dbNoLockString +
                            " WHERE ElementID = '" + elementID.Replace("'", "''") + "' AND R = 0 AND T = 0" ;
            object objResult;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                objResult = dataBase.ExecuteScalar(conn, CommandType.Text, strSql); ;
            }
            return objResult != null ? objResult.ToString() : string.Empty;
        }
        public int getElementOrd(string elementID)
        {
            string strSql = "SELECT ElementOrd FROM Element " + Settings.dbNoLockString +
                            " WHERE ElementID = '" + elementID.Replace("'", "''") + "' AND R = 0 AND T = 0";
            object objResult;
           DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                objResult = dataBase.ExecuteScalar(conn, CommandType.Text, strSql); ;
            }
            if (objResult != null)
            {
                // ElementOrd is parsed from its text form; no matching row returns 0, which
                // callers cannot tell apart from a stored 0.
                return int.Parse(objResult.ToString());
            }
            return 0;
        }
    }
}
