/*
 * Saves and reads the menu-item permissions attached to a user, keyed on AppUserID. post first
 * stamps a new transaction number on Add. It then runs prepareDsForUpdation, TrackUpdate, the
 * optional LogMast description, UpdateDataset and UpdateDataForHO on one ReadCommitted
 * transaction, commits, and wraps any failure in a DALException. The read methods return the menu
 * list from a stored procedure, Yes/No/Deny codes, and a user's permission rows from
 * GetPermissionByAppUserID or the UserM table. They also look up a user id by name.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
	public class UserMenuItemDB
	{
        public UserMenuItemDB()
		{
			
		}


        #region methods

        /// <summary>
        /// Unlike UserDB.post, there is no duplicate-name check. LogDesc is set only when LogMast
        /// has at least one row, so an empty LogMast does not fail the save.
        /// </summary>
        public bool post(UserMenuItemDS userMenuItemDS, EntryEnum entry)
        {
            DataBase dataBase = new DataBase();
            try
            {
                // On Add only, row 0 receives its tno before prepareDsForUpdation runs, so the
                // prepared dataset already carries the number.
                if (entry == EntryEnum.Add)
                    replanceTranNo(userMenuItemDS);

                dataBase.prepareDsForUpdation(userMenuItemDS, "AppUser", entry);
                using (IDbConnection conn = dataBase.GetConnection())
                {
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
                    dataBase.TrackUpdate(userMenuItemDS, entry, tran, "AppUser", "AppUserID");
                    if (userMenuItemDS.Tables["LogMast"].Rows.Count > 0)
                        userMenuItemDS.Tables["LogMast"].Rows[0]["LogDesc"] = userMenuItemDS.Tables["AppUser"].Rows[0]["AppUserName"];

                    dataBase.UpdateDataset(userMenuItemDS, entry, tran, "AppUser", "AppUserID");
                    dataBase.UpdateDataForHO(userMenuItemDS, entry, tran, "AppUser", "AppUserID");

                    tran.Commit();
                    return true;
                }
            }
            catch (Exception e)
            {
                throw new DALException(e.Message + " [Updatefailure]", e, userMenuItemDS);
            }
        }

        public void fillByID(UserMenuItemDS userMenuItemDS, string appUserId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                dataBase.FillDatasetByID(userMenuItemDS, conn, "AppUserID", appUserId);
            }
        }


        /// <summary>
        /// Writes into row 0 of the AppUser table, so that row must exist before post is called
        /// with Add.
        /// </summary>
        private void replanceTranNo(UserMenuItemDS userMenuItemDS)
        {
            
            string tranNo = TranDB.getTranNo();
            userMenuItemDS.Tables["AppUser"].Rows[0]["tno"] = tranNo;
        }

        /// <summary>
        /// Calls GetMenuListOrderByType with both filters passed as given.
        /// </summary>
        public DataSet getAdminMenuItem(string rightsFor, string softwareId)
        {
            DataBase dataBase = new DataBase();
            using (IDbConnection conn = dataBase.GetConnection())
            {
                DbCommand cmd = dataBase.getStoredProcCommand("GetMenuListOrderByType");
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@RightsFor", System.Data.DbType.String, rightsFor);
                dataBase.addInParameter(cmd, "@SoftwareId", System.Data.DbType.String, softwareId);
                return dataBase.ExecuteDataset(conn, cmd);
            }
        }

        /// <summary>
        /// Returns the PLCodeMast rows for entity '#YESNODENY' with type 2, sorted by IntCode. This
        /// query has no lock-hint string and no R or T filter.
        /// </summary>
        public DataSet getYesNoDeny()
        {
            DataBase dataBase = new DataBase();
            string strSql = "SELECT IntCode,PLCodeName,PLCode FROM PLCodeMast WHERE PLEntityId='#YESNODENY' AND type=2 ORDER BY IntCode";
            
            using (IDbConnection conn = dataBase.GetConnection())
            {
                DataSet yesNoDenyDS = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
                return yesNoDenyDS;
            }
        }

        
        public DataSet getUserRoleByAppUserID(string appUserid)
        {
            DataBase dataBase = new DataBase();
            DataSet menuItemDS = null;

            using (IDbConnection conn = dataBase.GetConnection())
            {		
                DbCommand cmd = dataBase.getStoredProcCommand("GetPermissionByAppUserID");
                cmd.CommandType = CommandType.StoredProcedure;
                dataBase.addInParameter(cmd, "@appUserID", DbType.String, appUserid);
                dataBase.addInParameter(cmd, "@menuItemId",DbType.String,null);
                dataBase.addInParameter(cmd, "@rightsfor", DbType.String, null);
                menuItemDS = dataBase.ExecuteDataset(conn, cmd);

                return menuItemDS;
            }


        }

        /// <summary>
        /// Returns the UserM rows with R=0 and T=0 for one user, with their role, type and
        /// per-action flag columns.
        /// </summary>
        public DataSet getUserMenuItemByAppUserID(string appUserid)
        {
            DataBase dataBase = new DataBase();

            string strSql = "SELECT UserMID,MenuItemId,RolemastID,Type,MISelect,MIDelete,MIInsert,MIModify,MIPrint,MIViewAdv FROM UserM WHERE AppUserID='" + sqlQuote(appUserid) + "' and R=0 and T=0";
            
            using (IDbConnection conn = dataBase.GetConnection())
            {
                 return dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }

        }

        /// <summary>
        /// Searches only rows with R=0 and T=0. The scalar is cast straight to string.
        /// </summary>
        public string getByUserName(string userName)
        {
            DataBase dataBase = new DataBase();
            string strSqlComm = "SELECT AppUserID,AppUserName FROM AppUser where AppUser.R=0 and AppUser.T=0 and AppUser.AppUserName='" + sqlQuote(userName) + "' ";
            string strAppUserId;

            using (IDbConnection conn = dataBase.GetConnection())
            {
                strAppUserId = (string)dataBase.ExecuteScalar(conn, CommandType.Text, strSqlComm);
            }
            return strAppUserId;
        }

        /// <summary>
        /// Same rule as UserDB.sqlQuote: each ' becomes '' and null stays null.
        /// </summary>
        private static string sqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
       
        #endregion

	}
}
