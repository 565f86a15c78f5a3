/*
 * Supplies the lookup lists and single-name lookups used for account permissions. Each method
 * opens its own connection through DataBase and runs one text query limited to rows with R=0 and
 * T=0. It returns either a DataSet or one scalar string, and no state is kept between calls. The
 * list methods return id and name pairs ordered by name, the getNameBy methods turn one id into
 * its display name, and getAcPermissionAct builds its query over a table named by the caller.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Common;
using System.Data.SqlClient;
using System.Data.OracleClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Common;
namespace DataAccess
{
    public class AcPermissionDB
    {
        public AcPermissionDB()
        { }

        public DataSet getAcAct()
        {
            DataBase dataBase = new DataBase();

            // Each list method returns the id as the first column and the display text as the
            // second.
            string commandText = "SELECT AcActId,Name FROM AcAct " + Settings.dbNoLockString + "" +
                " WHERE R=0 AND T=0 ORDER BY Name Asc";

            using (IDbConnection connection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(connection, CommandType.Text, commandText);
            }
        }

        public DataSet getAccount()
        {
            DataBase dataBase = new DataBase();

            // The list comes from the Account table, not AcMast, and pairs AcMastId with the
            // Account text.
            string commandText = "SELECT AcMastId,Account FROM Account " + Settings.dbNoLockString + "" +
                            " WHERE R=0 AND T=0 ORDER BY Account";

            using (IDbConnection connection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(connection, CommandType.Text, commandText);
            }
        }

        public DataSet getRolemast()
        {
            DataBase dataBase = new DataBase();

            string commandText = "SELECT RolemastID,RoleName FROM Rolemast " + Settings.dbNoLockString + "" +
                                " WHERE R=0 AND T=0 ORDER BY RoleName Asc";

            using (IDbConnection connection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(connection, CommandType.Text, commandText);
            }
        }

        public DataSet getAppUser()
        {
            DataBase dataBase = new DataBase();

            string commandText = "SELECT AppUserID,AppUserName FROM AppUser " + Settings.dbNoLockString + "" +
                                " WHERE R=0 AND T=0 ORDER BY AppUserName Asc";

            using (IDbConnection connection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(connection, CommandType.Text, commandText);
            }
        }



        /// <summary>
        /// ExecuteScalar yields the first selected column, so RoleName is what gets cast to string
        /// and returned; RolemastID in the select list is not read.
        /// </summary>
        public string getNameByRolemastId(string rolemastId)
        {
            DataBase dataBase = new DataBase();

            string commandText = "SELECT RoleName,RolemastID FROM Rolemast " + Settings.dbNoLockString + "" +
                                " WHERE R=0 AND T=0 " +
                                " AND RolemastID='" + (rolemastId ?? string.Empty).Replace("'", "''") + "' ";

            string result;

            using (IDbConnection connection = dataBase.GetConnection())
            {
                result = (string)dataBase.ExecuteScalar(connection, CommandType.Text, commandText);
            }
            return result;
        }

        /// <summary>
        /// As with roles, AppUserName is the first column and becomes the result.
        /// </summary>
        public string getNameByAppUserId(string appUserId)
        {
            DataBase dataBase = new DataBase();

            string commandText = "SELECT AppUserName,AppUserID FROM AppUser " + Settings.dbNoLockString + "" +
                                " WHERE R=0 AND T=0 " +
                                " AND AppUserID='" + (appUserId ?? string.Empty).Replace("'", "''") + "' ";

            string result;

            using (IDbConnection connection = dataBase.GetConnection())
            {
                result = (string)dataBase.ExecuteScalar(connection, CommandType.Text, commandText);
            }
            return result;
        }


        /// <summary>
        /// Chooses one of two queries by recorSourceFor after lowering its case. With "acact", it
        /// joins AcAct to the distinct acactid values of fromTable; with "acmast", it selects
        /// AcMast columns directly from fromTable. Both keep only rows with type=2 that also meet
        /// selectCondi, which is inserted as written.
        /// </summary>
        public DataSet getAcPermissionAct(string fromTable, string selectCondi, string recorSourceFor)
        {
            DataBase dataBase = new DataBase();
            string commandText = string.Empty;
            // An empty or null condition becomes 1=1, so the trailing "and" in either query still
            // forms a complete WHERE clause.
            if (selectCondi == null || selectCondi == string.Empty)
            {
                selectCondi = "1=1";
            }
            if (recorSourceFor.ToLower() == "acact")
            {
                commandText = "Select acact.acactId,acact.name From acact,";
                commandText += " (Select DISTINCT acactid  from " + fromTable + " where R=0 and T=0 and type=2 and " + selectCondi + " ) as ac";
                commandText += "  where acact.acactid=ac.acactId and acact.R=0 and acact.T=0 Order By acact.name";
            }
            else if (recorSourceFor.ToLower() == "acmast")
            {
                // The select names AcMast.AcMastId and AcMast.Account, so fromTable has to provide
                // a source named AcMast.
                commandText = "select AcMast.AcMastId,AcMast.Account from " + fromTable + " where R=0 and T=0 and type=2 and " + selectCondi + "  order by  AcMast.Account";
            }
            // For any other recorSourceFor value, commandText stays empty and is still passed to
            // ExecuteDataset.
            using (IDbConnection connection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(connection, CommandType.Text, commandText);
            }
        }

        /// <summary>
        /// Name is the first column and so is the returned scalar; AcActId is not read.
        /// </summary>
        public string getNameByAcActId(string acActId)
        {
            DataBase dataBase = new DataBase();

            string commandText = "SELECT Name,AcActId FROM AcAct " + Settings.dbNoLockString + "" +
                                " WHERE R=0 AND T=0 " +
                                " AND AcActId='" + (acActId ?? string.Empty).Replace("'", "''") + "' ";

            string result;

            using (IDbConnection connection = dataBase.GetConnection())
            {
                result = (string)dataBase.ExecuteScalar(connection, CommandType.Text, commandText);
            }
            return result;
        }

        /// <summary>
        /// The Account text is read from the Account table for the given AcMastId.
        /// </summary>
        public string getNameByAcMastId(string acMastId)
        {
            DataBase dataBase = new DataBase();

            string commandText = "SELECT Account,AcMastId FROM Account " + Settings.dbNoLockString + "" +
                                " WHERE R=0 AND T=0 " +
                                " AND AcMastId='" + (acMastId ?? string.Empty).Replace("'", "''") + "' ";

            string result;

            using (IDbConnection connection = dataBase.GetConnection())
            {
                result = (string)dataBase.ExecuteScalar(connection, CommandType.Text, commandText);
            }
            return result;
        }

        /// <summary>
        /// Returns the AcPermission rows for one FactTableId, with the R and T columns included in
        /// the result.
        /// </summary>
        public DataSet getAcPermissionByFactId(string factId)
        {
            DataBase dataBase = new DataBase();

            string commandText = "SELECT AcPermissionId,UserMId,MenuItemId,FactTableId,R,T FROM AcPermission " + Settings.dbNoLockString + "" +
                                "  Where R=0 And T=0 And FactTableId='" + (factId ?? string.Empty).Replace("'", "''") + "'";

            using (IDbConnection connection = dataBase.GetConnection())
            {
                return dataBase.ExecuteDataset(connection, CommandType.Text, commandText);
            }
        }
    }
}
