/*
 * Reads and writes user accounts in the AppUser table, and looks up related roles, rule sets,
 * permissions, menu items and software rows. The writes go through post and postEntryMode. Each
 * one prepares the UserDS, opens a connection and starts a ReadCommitted transaction. It then
 * rejects a duplicate user name through validateAppUserName, passes the dataset to the shared
 * DataBase helpers on that transaction and commits; any failure is wrapped in a DALException. The
 * reads either build SQL text, running caller strings through sqlQuote wherever they sit inside
 * quotes, or call stored procedures with parameters, and return a DataSet or one converted scalar.
 * Every method creates its own DataBase and disposes its connection before returning.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
	/// <summary>
	/// Has no fields, so every method works only from its arguments, Settings and a fresh DataBase
	/// instance.
	/// </summary>
	public class UserDB
	{
        public UserDB()
		{
		}

        #region methods

        /// <summary>
        /// Saves one user inside a single transaction, in a fixed order. prepareDsForUpdation runs
        /// before the connection opens. The duplicate-name check, TrackUpdate, UpdateDataset and
        /// UpdateDataForHO all receive the same tran, and Commit runs only after all of them. Any
        /// exception, the duplicate name included, comes out as a DALException that carries the
        /// dataset, with ' [Updatefailure]' added to its message, e.g. 'DUPLICATE USER NAME
        /// [Updatefailure]'.
        /// </summary>
        public bool post(UserDS ds, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            try
            {
                dataBase.prepareDsForUpdation(ds, "AppUser", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    // Only the first AppUser row is checked for a clashing name.
                    if (!validateAppUserName(ds.Tables["AppUser"].Rows[0], entry, tran, dataBase))
                        throw new Exception("DUPLICATE USER NAME");
                    dataBase.TrackUpdate(ds, entry, tran, "AppUser", "AppUserId");
                    // Needs LogMast to hold at least one row; an empty table throws here and is
                    // reported as a DALException. The user name is copied into LogDesc after
                    // TrackUpdate and before UpdateDataset receives the dataset.
                    ds.Tables["LogMast"].Rows[0]["LogDesc"] = ds.Tables["AppUser"].Rows[0]["AppUserName"];
                    dataBase.UpdateDataset(ds, entry, tran, "AppUser", "AppUserId");
                    dataBase.UpdateDataForHO(ds, entry, tran, "AppUser", "AppUserId");

                    tran.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }

        }

        /// <summary>
        /// Follows the same save path as post. It first lets Utility.fillEntryModeFlag set values
        /// in the dataset from billTypeSecurity. It then skips TrackUpdate and the LogDesc copy, so
        /// the LogMast table is not touched here.
        /// </summary>
        public bool postEntryMode(UserDS ds, EntryEnum entry, int billTypeSecurity)
        {
            DataBase dataBase = new DataBase();
            try
            {
                // Runs before prepareDsForUpdation, so whatever it sets is already in the dataset
                // when it is prepared and written.
                Utility.fillEntryModeFlag(ds, billTypeSecurity);
                dataBase.prepareDsForUpdation(ds, "AppUser", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    if (!validateAppUserName(ds.Tables["AppUser"].Rows[0], entry, tran, dataBase))
                        throw new Exception("DUPLICATE USER NAME");
                    dataBase.UpdateDataset(ds, entry, tran, "AppUser", "AppUserId");
                    dataBase.UpdateDataForHO(ds, entry, tran, "AppUser", "AppUserId");
                    tran.Commit();

                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, ds);
            }


        }

        /// <summary>
        /// Sets LastLogDt for one user with no transaction. The date string is first passed through
        /// Utility.CleanDate and then quoted, so the cleaned value is the one embedded in the SQL.
        /// Rows are matched on AppUserId alone, with no R or T filter.
        /// </summary>
        public void updateLastLogDt(string appUserID, string lastLogDate)
        {
            lastLogDate = Utility.CleanDate(lastLogDate);
            string strSql = "UPDATE AppUser SET LastLogDt ='" + sqlQuote(lastLogDate) + "' WHERE AppUserId ='"
                + sqlQuote(appUserID) + "'";
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.ExecuteNonQuery(conn, CommandType.Text, strSql);
            }
        }

        /// <summary>
        /// Sets IsInActive to 1 for the given id, matching on AppUserId alone with no R or T
        /// filter.
        /// </summary>
        public void updateIsInActive(string appUserID)
        {
            string strSql = "UPDATE AppUser SET IsInActive = 1 WHERE AppUserId ='"
                + sqlQuote(appUserID) + "'";
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.ExecuteNonQuery(conn, CommandType.Text, strSql);
            }
        }

        // validate AppUser Name that is Unique
        private bool validateAppUserName(DataRow myAppUserRow, EntryEnum entry, IDbTransaction tran, DataBase dataBase)
        {
            // Starts as valid, and an empty name passes without any lookup. A found id fails on
            // Add, since any existing row with that name clashes. On other entry modes it fails
            // only when the id belongs to a different user. Example: editing user U1 whose name
            // maps to U1 passes; if the name maps to U2 it fails.
            bool retVal = true;
            if (myAppUserRow["AppUserName"].ToString() != string.Empty)
            {
                string AppUserId = getAppUserID(myAppUserRow["AppUserName"].ToString(), tran, dataBase);
                // Both null and an empty string mean no existing user has this name.
                if (AppUserId != null && AppUserId != string.Empty)
                {
                    if (entry == EntryEnum.Add)
                        retVal = false;
                    else if (AppUserId != myAppUserRow["AppUserId"].ToString())
                        retVal = false;
                }
            }
            return retVal;
        }

        // helper function of validateAppUserName()
        private string getAppUserID(string userName, IDbTransaction tran, DataBase dataBase)
        {
            // Only rows with R=0 and T=0 are searched, so names held by rows with other R or T
            // values are not treated as duplicates. The query runs on the caller's transaction,
            // and the scalar is cast straight to string, so a non-string result throws
            // InvalidCastException.
            string strSql = "SELECT AppUser.AppUserId FROM AppUser " + Settings.dbNoLockString
                + " WHERE AppUser.R=0 and AppUser.T=0 and AppUser.AppUserName = '" + sqlQuote(userName) + "'";
            return (string)dataBase.ExecuteScalar(tran, CommandType.Text, strSql);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s. Null is returned as null, which concatenates as an empty string.
        /// </summary>
        private static string sqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


        /// <summary>
        /// Loads the caller's UserDS for one user, keyed on the AppUserId column, on a connection
        /// that is disposed when the call returns.
        /// </summary>
        public void fillByID(UserDS ds, string appUserId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(ds, conn, "AppUserId", appUserId);
            }
        }

        /// <summary>
        /// Runs the caller's complete SQL text as given. True means it ran without an exception;
        /// any exception is caught and turned into false.
        /// </summary>
        public bool updateHomeLocSecID(string updateString)
        {
            try
            {
                DataBase dataBase = new DataBase();
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    dataBase.ExecuteNonQuery(conn, CommandType.Text, updateString);
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Returns the user rows with R=0 and T=0 that match both the name and the password.
        /// extraFilterExpr is appended after AND without quoting, so it must be a complete SQL
        /// condition; an empty string would leave a dangling AND.
        /// </summary>
        public DataSet authenticateUser(string userName, string passWord, string extraFilterExpr)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.PassWord,AppUser.RuleSetId, AppUser.IsInActive,AppUser.HomeLocId,AppUser.HOmeSecId,AppUser.LastLogDt,AppUser.PwdExpDt, AppUser.PwdExpDays,IsOnlyView, AppUser.LastLogSystem " 
                            +" FROM AppUser " + Settings.dbNoLockString + " WHERE AppUser.R=0 and AppUser.T=0 and  AppUser.AppUserName = '" + sqlQuote(userName) + "' and password = '" + sqlQuote(passWord) + "' AND " + extraFilterExpr;
            DataSet appUserDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                appUserDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return appUserDS;
        }

       /// <summary>
       /// True when any AppUser row matches the name, password and home location together, i.e. the
       /// scalar is neither null nor DBNull. Unlike authenticateUser, this ignores R and T, so rows
       /// with any R or T value can match.
       /// </summary>
       public bool isValidPassword(string username, string password,string homelocid )
        {
            
            string strSQLComm = "SELECT APPUSERID FROM APPUSER "+ Settings.dbNoLockString +" WHERE APPUSER.APPUSERNAME ='"+ sqlQuote(username) +"' AND APPUSER.Password ='"+ sqlQuote(password) +"' AND APPUSER.HOMELOCID ='"+ sqlQuote(homelocid) +"'";
            object objAppUserId;
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                objAppUserId = dataBase.ExecuteScalar(conn, CommandType.Text, strSQLComm);
            }
            if (objAppUserId == null || objAppUserId == DBNull.Value)
                return false;
            return true;
        }

        /// <summary>
        /// Uses the same column list as authenticateUser without LastLogSystem, selected by id
        /// among rows with R=0 and T=0.
        /// </summary>
        public DataSet getByAppUserId(string appUserId)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.PassWord,AppUser.RuleSetId, AppUser.IsInActive,AppUser.HomeLocId,AppUser.HOmeSecId,AppUser.LastLogDt,AppUser.PwdExpDt, AppUser.PwdExpDays,IsOnlyView " + 
            " FROM AppUser " + Settings.dbNoLockString + " WHERE AppUser.R=0 and AppUser.T=0 and  AppUser.AppUserId = '" + sqlQuote(appUserId) + "'";
            DataSet appUserDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                appUserDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return appUserDS;
        }


        /// <summary>
        /// Lists users with R=0, including T as a column rather than filtering on it. LEFT OUTER
        /// JOIN keeps users whose HomeLocId has no LocSec row, with LocSecName null. isinactiveTF
        /// is 'TRUE' only when isinactive is 0, and a NULL isinactive gives 'FALSE'. condiString
        /// follows AND, so it must be a full condition.
        /// </summary>
        public DataSet getUserList(string strConnString, string condiString)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.T, AppUser.PassWord,  AppUser.fullname,AppUser.isinactive, CASE  when isinactive = 0 THEN 'TRUE' else 'FALSE' end AS isinactiveTF, " +
                " LocSec.Name LocSecName " +
                " FROM AppUser " + 
                Settings.dbNoLockString + 
                " LEFT OUTER JOIN LocSec " + 
                " ON AppUser.HomeLocId = LocSec.LocSecId " +
                " where AppUser.R=0 AND " + 
                condiString;
            DataSet appUserDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                // The target is changed only when GetConnection returns an open connection: it is
                // closed, given strConnString and reopened, since providers such as SqlConnection
                // reject a new connection string while open. If the connection is not open,
                // strConnString is ignored and the query runs on the default target.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    conn.ConnectionString = strConnString;
                    conn.Open();
                }
                appUserDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return appUserDS;
        }

        /// <summary>
        /// Same listing on the default connection, adding PrintOrder and LastLogSystem and sorting
        /// by PrintOrder. condiString is placed before ORDER BY, so it must not bring its own ORDER
        /// BY.
        /// </summary>
        public DataSet getUserList(string condiString)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT AppUser.AppUserId, AppUser.AppUserName, AppUser.T, AppUser.PassWord,  AppUser.fullname,AppUser.isinactive, CASE  when isinactive = 0 THEN 'TRUE' else 'FALSE' end AS isinactiveTF, " +
                " AppUser.PrintOrder , LocSec.Name LocSecName ,LastLogSystem" +
                " FROM AppUser " +
                Settings.dbNoLockString + 
                " LEFT OUTER JOIN LocSec " +
                " ON AppUser.HomeLocId = LocSec.LocSecId " +
                " where AppUser.R=0 AND " + 
                condiString + " ORDER BY AppUser.PrintOrder";
            DataSet appUserDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                appUserDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return appUserDS;
        }
        /// <summary>
        /// Returns the id and name of every Rolemast row with T=0 and R=0.
        /// </summary>
        public DataSet getAllRolemast() 
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT RolemastID, RoleName FROM Rolemast " + Settings.dbNoLockString + " where T=0 and R=0";
            DataSet allRolemastDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                allRolemastDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return allRolemastDS;
        }
        /// <summary>
        /// Returns the role rows assigned to one user, with T=0 and R=0.
        /// </summary>
        public DataSet getUserRolemast(string appUserId) 
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT UserRoleID, RolemastID FROM UserRole " + Settings.dbNoLockString + " where T=0 and R=0 and AppUserID='" + sqlQuote(appUserId) + "'";
            DataSet userRolemastDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                userRolemastDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return userRolemastDS;
        }
        /// <summary>
        /// Returns the id and name of every RuleSet row with T=0 and R=0.
        /// </summary>
        public DataSet getRuleSet()
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT RuleSetId,RuleSetName FROM RuleSet " + Settings.dbNoLockString + " where T=0 and R=0";
            DataSet ruleSetDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                ruleSetDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return ruleSetDS;
        }

        /// <summary>
        /// Takes the user id from Settings.userInfo, which must be filled before this call.
        /// </summary>
        public DataSet getPermission()
        {
            return getPermission(Settings.userInfo.userId);
        }


            public DataSet getPermission(string strUserID)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetPermissionByAppUserID");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@appUserID", DbType.String, strUserID);
                dataBase.addInParameter(cmd, "@rightsfor", DbType.String, null);
                dataBase.addInParameter(cmd, "@menuItemId", DbType.String, null);
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }

        public DataSet getPermission(string menuItemId, string strUserid)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetPermissionByAppUserID");
                cmd.CommandType = CommandType.StoredProcedure;

                dataBase.addInParameter(cmd, "@appUserID", DbType.String, strUserid);
                dataBase.addInParameter(cmd, "@rightsfor", DbType.String, null);
                dataBase.addInParameter(cmd, "@menuItemId", DbType.String, menuItemId);
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }


        /// <summary>
        /// Passes an empty allMastId, so the four-argument overload takes the acMastId branch or
        /// returns null.
        /// </summary>
        public DataSet getPermission(string menuItemId, string acMastId, string strUserID)
        {
            return getPermission(menuItemId, acMastId, string.Empty, strUserID);
        }

        /// <summary>
        /// Chooses the procedure by which id is present. A non-empty allMastId wins and calls
        /// GetAllPermissionByAppUserID. Otherwise a non-empty acMastId calls
        /// GetAcPermissionByAppUserID. If both are null or empty, the result is null, not an empty
        /// DataSet. Example: allMastId x with acMastId y runs only the first procedure; allMastId
        /// empty with acMastId y runs the second.
        /// </summary>
        public DataSet getPermission(string menuItemId, string acMastId, string allMastId, string strUserID)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                if (allMastId != string.Empty && allMastId != null)
                {
                    DbCommand cmd = dataBase.getStoredProcCommand("GetAllPermissionByAppUserID");
                    cmd.CommandType = CommandType.StoredProcedure;
                    dataBase.addInParameter(cmd, "@appUserID", DbType.String, strUserID);
                    dataBase.addInParameter(cmd, "@menuItemId", DbType.String, menuItemId);
                    dataBase.addInParameter(cmd, "@allMastID", DbType.String, allMastId);
                    return dataBase.ExecuteDataset(conn, cmd);
                }
                else if (acMastId != string.Empty && acMastId != null)
                {
                    DbCommand cmd = dataBase.getStoredProcCommand("GetAcPermissionByAppUserID");
                    cmd.CommandType = CommandType.StoredProcedure;
                    dataBase.addInParameter(cmd, "@appUserID", DbType.String, strUserID);
                    dataBase.addInParameter(cmd, "@menuItemId", DbType.String, menuItemId);
                    dataBase.addInParameter(cmd, "@acMastID", DbType.String, acMastId);
                    return dataBase.ExecuteDataset(conn, cmd);
                }
            }
            return null;
        }


        public DataSet getSubPermission(string menuItemId)
        {
            DataBase dataBase = new DataBase();

            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetSubPermission");

                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@appUserID", DbType.String, null);
                dataBase.addInParameter(cmd, "@menuItemId", DbType.String, menuItemId);
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }

        /// <summary>
        /// Returns every MenuItem row under one MenuHeadId with r and t at 0, sorted by PrintOrder
        /// and then by MenuName for ties.
        /// </summary>
        public DataSet getSubPremissionByMenuHeadId(string menuHeadId)
        {
            DataBase dataBase = new DataBase();
            DataSet subPermissionDS;
            string strSql = " SELECT  MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.MISelect, MenuItem.MIDelete, MenuItem.MIInsert, MenuItem.MIModify, MenuItem.MIPrint,MenuItem.MIViewAdv,MenuItem.MIPost, MenuItem.AppUserID, MenuItem.ParentID, MenuItem.Type, MenuItem.FormID, MenuItem.FormType,  MenuItem.ParamCount, MenuItem.parameter1, MenuItem.parameter2, MenuItem.parameter3, MenuItem.DesignedBy, MenuItem.Qa, MenuItem.TestBy, MenuItem.PrintOrder, MenuItem.CrystalFileName, MenuItem.MethodName, MenuItem.Parameter, MenuItem.ShortCut, MenuItem.RightsFor, MenuItem.ModuleName,  MenuItem.FromTable, MenuItem.SelectCondi, MenuItem.EnableOption,  MenuItem.MenuDesc,MenuItem.HasMdiParent,MenuItem.ReportId,MenuItem.MenuHeadId" +
                            " FROM MenuItem " + Settings.dbNoLockString + " where MenuHeadId='" + sqlQuote(menuHeadId) + "' and MenuItem.r=0 and MenuItem.t=0 Order by MenuItem.PrintOrder,MenuItem.menuName";
            using (IDbConnection conn = dataBase.GetConnection())
            {
                subPermissionDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return subPermissionDS;
        }
        /// <summary>
        /// Returns a DataSet holding only the mid column for one user with T and R at 0.
        /// </summary>
        public DataSet getentityproperty(string appUserId)
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT AppUser.mid FROM AppUser " + Settings.dbNoLockString + " WHERE (AppUser.T = 0) AND (AppUser.R = 0)  AND AppUser.AppUserId='" + sqlQuote(appUserId) + "'";
            DataSet entitypropertyDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                entitypropertyDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return entitypropertyDS;
        }

        /// <summary>
        /// Returns the id and name of every Software row with T=0 and R=0.
        /// </summary>
        public DataSet getSoftwareList()
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT Software.SoftwareId ,Software.SoftwareName " +
                " FROM Software " + Settings.dbNoLockString + " WHERE Software.T = 0 AND Software.R = 0";
            DataSet softwareDS;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                softwareDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return softwareDS;
        }

        /// <summary>
        /// An id equal to '#admin' in any letter case returns true without a query. Any other id
        /// counts as admin only if UserRole holds a row for it with T=0, R=0 and RolemastID
        /// '#ADMINROLE'. A null id throws at ToLower.
        /// </summary>
        public bool hasAdminRole(string strAppUserId)
        {
            if (strAppUserId.ToLower() != "#admin")
            {
                DataBase dataBase = new DataBase();
                string strCommand = "SELECT UserRoleID FROM UserRole " + Settings.dbNoLockString + " where T=0 and R=0 and RolemastID =  '#ADMINROLE' and AppUserID='" + sqlQuote(strAppUserId) + "'";
                DataSet existanceOfAdminRole;
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    existanceOfAdminRole = dataBase.ExecuteDataset(conn, CommandType.Text, strCommand);

                }
                if (existanceOfAdminRole.Tables[0].Rows.Count > 0)
                {
                    return true;
                }
                else
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Looks up the id for a user name among rows with R=0 and T=0. The scalar is cast straight
        /// to string, so a non-string result throws InvalidCastException.
        /// </summary>
        public string getByUserName(string userName)
        {
            string strSqlComm = "SELECT AppUserId FROM AppUser "+ Settings.dbNoLockString +" WHERE R = 0 AND T = 0  AND AppUserName ='" + sqlQuote(userName) + "'";
            DataBase dataBase = new DataBase();
            string strAppUserId;
            using (IDbConnection conn = dataBase.GetConnection())
            {
                strAppUserId = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm);
            }
            return strAppUserId;
        }

       /// <summary>
       /// The ' ' start value is always overwritten by the query result. A null result becomes an
       /// empty string, and DBNull also ends up empty because DBNull.ToString returns an empty
       /// string.
       /// </summary>
       public string getLastLogSystemByAppUserId(string appUserId) 
       {
           object objLastLogSystem=" ";
           DataBase dataBase = new DataBase();


           string strSql="SELECT AppUser.LastLogSystem from AppUser " + Settings.dbNoLockString + " WHERE AppUser.R=0 and AppUser.T=0 and AppUser.AppUserId = '" + sqlQuote(appUserId) + "'";

            using (IDbConnection conn = dataBase.GetConnection())
            {
                objLastLogSystem =  dataBase.ExecuteScalar(conn, CommandType.Text, strSql);

            }

            if (objLastLogSystem != null)
                return objLastLogSystem.ToString();
            
            else
                return string.Empty;
        }


       /// <summary>
       /// Converts IsAllLoc to an int through its string form, e.g. a stored 1 gives 1. There is no
       /// null or DBNull check, so the row must exist and the value must parse as an integer, or
       /// the call throws.
       /// </summary>
       public int getIsAllLoc(string userID)
       {
           string strSqlComm = "SELECT IsAllLoc FROM AppUser " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND AppUserID ='" + sqlQuote(userID) + "'";
           DataBase dataBase = new DataBase();
           int retval;
           using (IDbConnection conn = dataBase.GetConnection())
           {
               retval = int.Parse(dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm).ToString());
           }
           return retval;
       }
       /// <summary>
       /// Same pattern and preconditions as getIsAllLoc, reading IsAllSec.
       /// </summary>
       public int getIsAllSec(string userID)
       {
           string strSqlComm = "SELECT IsAllSec FROM AppUser " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND AppUserID ='" + sqlQuote(userID) + "'";
           DataBase dataBase = new DataBase();
           int retval;
           using (IDbConnection conn = dataBase.GetConnection())
           {
               retval = int.Parse(dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm).ToString());
           }
           return retval;
       }

       /// <summary>
       /// Same pattern and preconditions as getIsAllLoc, reading IsSelectedEntry.
       /// </summary>
       public int getIsSelectedEntry(string userID)
       {
           string strSqlComm = "SELECT IsSelectedEntry FROM AppUser " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND AppUserID ='" + sqlQuote(userID) + "'";
           DataBase dataBase = new DataBase();
           int retval;
           using (IDbConnection conn = dataBase.GetConnection())
           {
               retval = int.Parse(dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm).ToString());
           }
           return retval;

       }

       /// <summary>
       /// Same pattern and preconditions as getIsAllLoc, reading IsSelectedView.
       /// </summary>
       public int getIsSelectedView(string userID)
       {
           string strSqlComm = "SELECT IsSelectedView FROM AppUser " + Settings.dbNoLockString + " WHERE R = 0 AND T = 0 AND AppUserID ='" + sqlQuote(userID) + "'";
           DataBase dataBase = new DataBase();
           int retval;
           using (IDbConnection conn = dataBase.GetConnection())
           {
               retval = int.Parse(dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm).ToString());
           }
           return retval;

       }

       /// <summary>
       /// Matches on AppUserId alone, with no R or T filter and no lock-hint string. A null or
       /// DBNull SecurePwd gives 0; any other value must parse as an integer.
       /// </summary>
       public int getIsSecurePwd(string appUserID)
       {
           string strSqlComm = "SELECT SecurePwd FROM AppUser WHERE AppUserId ='" + sqlQuote(appUserID) + "'";
           object objIsSecurePwd;
           DataBase dataBase = new DataBase();

           using (IDbConnection conn = dataBase.GetConnection())
           {
               objIsSecurePwd = dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm);
           }
           if (objIsSecurePwd != null && objIsSecurePwd != DBNull.Value)
               return int.Parse(objIsSecurePwd.ToString());

           else
               return 0;

       }

       /// <summary>
       /// Runs a query built by the caller. When isChangeDB is true and
       /// Settings.softwareInfo.IsPDataInSameDB is 0, the connection first switches to the database
       /// named after the current one plus '_P', e.g. Main becomes Main_P. Otherwise the current
       /// database is used.
       /// </summary>
       public DataSet getFingerMastListBySqlCommand(string strSqlCommand, bool isChangeDB)
       {
           DataSet fingerMastDS;

           DataBase dataBase = new DataBase();

           using (IDbConnection conn = dataBase.GetConnection())
           {
               if (isChangeDB && Settings.softwareInfo.IsPDataInSameDB == 0)
                   conn.ChangeDatabase(conn.Database + "_P");
               fingerMastDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSqlCommand);
           }
           return fingerMastDS;
       }

       /// <summary>
       /// Counts users with R=0, T=0 and IsInActive=0, narrowed by filterString. filterString
       /// follows AND, so it must be a full condition. A null or DBNull count gives 0.
       /// </summary>
       public int getTotUser(string filterString)
       {
           string strSqlComm = "SELECT COUNT(AppUserID) AS TOTUSER FROM AppUser WHERE R = 0 AND T = 0 AND IsInActive = 0 AND " + filterString;
           object objTotUser;
           DataBase dataBase = new DataBase();

           using (IDbConnection conn = dataBase.GetConnection())
           {
               objTotUser = dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm);
           }
           if (objTotUser != null && objTotUser != DBNull.Value)
               return int.Parse(objTotUser.ToString());
           else
               return 0;
       }

       /// <summary>
       /// Matches on AppUserId alone, with no R or T filter. The result is parsed with no null or
       /// DBNull check, so a row with a numeric IsONlyView must exist.
       /// </summary>
       public int getIsOnlyView(string appuserID)
       {

           string strSqlComm = "SELECT IsONlyView FROM AppUser WHERE AppUserId ='" + sqlQuote(appuserID) + "'";
           object isOnlyView;
           DataBase dataBase = new DataBase();

           using (IDbConnection conn = dataBase.GetConnection())
           {
               isOnlyView = dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm);
           }

           return (int.Parse(isOnlyView.ToString()));
       }

       /// <summary>
       /// Filters on R=0 only, not T. A null result gives an empty string, and DBNull also gives
       /// empty through ToString.
       /// </summary>
       public string getPartyMastIdByUserName(string strUsername)
       {
           object objPartyMastId = null;

           DataBase dataBase = new DataBase();


           string strSql = "SELECT AppUser.PartyMastId from AppUser " + Settings.dbNoLockString + " where AppUser.R=0 AND AppUser.AppUserName='" + sqlQuote(strUsername) + "'";

           using (IDbConnection conn = dataBase.GetConnection())
           {
               objPartyMastId = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);

           }

           if (objPartyMastId != null)
               return objPartyMastId.ToString();
           else
               return string.Empty;
       }

       /// <summary>
       /// TOP 1 returns a single value when several rows with R=0 share the name. There is no ORDER
       /// BY, so which row is picked is not fixed.
       /// </summary>
       public string getHomeLocIdByUserName(string strUsername)
       {
           object objHomeLocId = null;

           DataBase dataBase = new DataBase();


           string strSql = "SELECT top 1 AppUser.HomeLocId from AppUser " + Settings.dbNoLockString + " where AppUser.R=0 AND AppUser.AppUserName='" + sqlQuote(strUsername) + "'";

           using (IDbConnection conn = dataBase.GetConnection())
           {
               objHomeLocId = dataBase.ExecuteScalar(conn, CommandType.Text, strSql);

           }

           if (objHomeLocId != null)
               return objHomeLocId.ToString();
           else
               return string.Empty;
       }
       /// <summary>
       /// Returns the stored Password for the id, or an empty string when the result is null or
       /// DBNull. There is no R or T filter.
       /// </summary>
       public string getPwdByUserId(string appUserID)
       {
           string strSqlComm = "SELECT Password FROM AppUser WHERE AppUserId ='" + sqlQuote(appUserID) + "'";
           object objPwd;
           DataBase dataBase = new DataBase();

           using (IDbConnection conn = dataBase.GetConnection())
           {
               objPwd = dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm);
           }

           if (objPwd != null && objPwd != DBNull.Value)
               return (objPwd.ToString());
           else
               return string.Empty;
       }

       /// <summary>
       /// Returns id, full name and user name for the users with r=0 and t=0 at one home location,
       /// sorted by PRINTORDER.
       /// </summary>
       public DataSet getAppUsers(string homeLocID)
       {
           string strSqlComm = "select appuserid,fullname,AppUserName from AppUser where r=0 and t=0 and homelocid ='" + sqlQuote(homeLocID) + "' ORDER BY PRINTORDER";
           DataSet ds;
           DataBase dataBase = new DataBase();
           using (IDbConnection conn = dataBase.GetConnection())
           {
               ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSqlComm);

           }
           return ds;

       }

            #endregion
    }

}
