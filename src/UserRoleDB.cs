/*
 * Stores user roles in the Rolemast table and answers lookups on roles, their menus and their
 * assignments. No method keeps state between calls. Each method makes its own DataBase helper and
 * opens a connection that its using block disposes. Saving goes through post. On Add it stamps a
 * new tran number, then prepares the typed dataset and runs tracking, update and HO mirroring
 * inside one ReadCommitted transaction. The read methods build SQL text and return either a
 * DataSet or a single scalar. Single values are escaped by doubling apostrophes, while condition
 * and order fragments are inserted as given.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
  /// <summary>
  /// Has no fields, so one instance can serve any number of calls, and each call opens and closes
  /// its own connection.
  /// </summary>
  public class UserRoleDB
    {
        public UserRoleDB()
        {
        }
        /// <summary>
        /// Post user role dataset to DB
        /// </summary>
        /// <param name="userRoleDS">UserRoleDS</param>
        /// <param name="entry">EntryEnum</param>
        public bool post(UserRoleDS userRoleDS, EntryEnum entry)
        {
            DataBase db = new DataBase();

            // Any failure from here on, including an empty Rolemast table, is rethrown as a
            // DALException that carries the original exception, its message with "
            // [Updatefailure]" appended, and the dataset being saved.
            try
            {   //Replace tran no if entry mode is new..
                // Only Add gets a fresh tran number, and it is written before prepareDsForUpdation
                // so that preparation sees it; other entry modes keep whatever Tno the row already
                // holds.
                if (entry == EntryEnum.Add)
                    replanceTranNo(userRoleDS);

                //Prepare dataset for update by adding type column
                //and so on..
                db.prepareDsForUpdation(userRoleDS, UserRoleDS.RolemastDataTable.TableName, entry);

                using (IDbConnection con = db.GetConnection())
                {
                    // TrackUpdate, the log-description copy, UpdateDataset and UpdateDataForHO all
                    // run on this one transaction, in that order. The copy puts the first Rolemast
                    // row's RoleName into the first LogMast row, and only does so when a LogMast
                    // row exists.
                    IDbTransaction trans = con.BeginTransaction(IsolationLevel.ReadCommitted);

                    //Track the dataset updation details..
                    db.TrackUpdate(userRoleDS, entry, trans, UserRoleDS.RolemastDataTable.TableName, "RolemastID");

                    //Update log description
                    if (userRoleDS.Tables[UserRoleDS.LogMastDataTable.TableName].Rows.Count > 0)
                        userRoleDS.Tables[UserRoleDS.LogMastDataTable.TableName].Rows[0][UserRoleDS.LogMastDataTable.LogDescColumn.ColumnName] = userRoleDS.Tables[UserRoleDS.RolemastDataTable.TableName].Rows[0][UserRoleDS.RolemastDataTable.RoleNameColumn.ColumnName];

                    //Update the dataset using the params passed
                    //to the function..
                    db.UpdateDataset(userRoleDS, entry, trans, UserRoleDS.RolemastDataTable.TableName, "RolemastID");

                    //Update data for HO users..
                    db.UpdateDataForHO(userRoleDS, entry, trans, UserRoleDS.RolemastDataTable.TableName, "RolemastID");

                    // Commit is reached only when every step above returned without throwing;
                    // returning from inside the using block still disposes the connection.
                    trans.Commit();
                    return true;
                }
            }
            catch (Exception ex)
            {
                //Pass the exception and dataset that caused the 
                //exception..
                throw new DALException(ex.Message + " [Updatefailure]", ex, userRoleDS);
            }
        }


        /// <summary>
        /// Fill by ID
        /// </summary>
        /// <param name="userRoleDS">userRoleDS</param>
        /// <param name="rolemastId">String</param>
        public void fillByID(UserRoleDS userRoleDS, string rolemastId)
        {
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                // Hands the RolemastID column name and the id to FillDatasetByID, which fills the
                // caller's dataset on this connection.
                db.FillDatasetByID(userRoleDS, con, UserRoleDS.RolemastDataTable.RolemastIDColumn.ColumnName, rolemastId);
            }

        }

        public DataSet getRolemastListByCondi(string commonCondiString, string commonOrderString)
        {
            DataBase db = new DataBase();

            // Both fragments go in unescaped, so the caller must pass a valid, non-empty predicate
            // and ORDER BY list. For example, "RoleName LIKE 'A%'" and "RoleName" give "... and
            // RoleName LIKE 'A%'  ORDER BY RoleName".
            string sqlCmd = "SELECT Rolemast.RolemastID,Rolemast.RoleName " +
                            "FROM  Rolemast " +
                            "where Rolemast.R=0 and Rolemast.T=0 and " + commonCondiString + "" +
                            "  ORDER BY " + commonOrderString + "";


            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }
        }

        public DataSet getRoles()
        {
            DataSet ds;
            DataBase db = new DataBase();
            string sqlCmd = "SELECT RolemastID,RoleName" +
                            " FROM Rolemast" +
                            " WHERE Rolemast.R=0 and Rolemast.T=0" +
                            " Order By RoleName";

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        public string getByRoleName(string roleName)
        {
            DataBase db = new DataBase();
            // The name is escaped by doubling apostrophes, so Admin's is searched as 'Admin''s'; a
            // null name is searched as an empty name.
            string sqlCmd = "SELECT RolemastID,RoleName" +
                            " FROM Rolemast" +
                            " where Rolemast.R=0 and Rolemast.T=0" +
                            " and Rolemast.RoleName='" + (roleName ?? string.Empty).Replace("'", "''") + "' ";
            string retValue;

            using (IDbConnection con = db.GetConnection())
            {
                // A direct cast: a null scalar stays null, while a DBNull or non-string value
                // would throw InvalidCastException.
                retValue = (string)db.ExecuteScalar(con, CommandType.Text, sqlCmd);
            }

            return retValue;
        }


        /// <summary>
        /// to get Yes No deny
        /// </summary>
        public DataSet getYesNoDeny()
        {
            DataBase db = new DataBase();
            string sqlCmd = "SELECT IntCode,PLCodeName,PLCode FROM PLCodeMast " +
                            "WHERE PLEntityId='#YESNODENY' AND type=2 " +
                            "ORDER BY IntCode";

            using (IDbConnection con = db.GetConnection())
            {
                return db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }
        }

        /// <summary>
        /// to get Admin menu items list
        /// </summary>
        public DataSet getAdminMenuItem(string softwareId)
        {
            DataBase db = new DataBase();

            using (IDbConnection con = db.GetConnection())
            {
                // Runs the GetMenuListOrderByType stored procedure with RightsFor fixed to M;
                // softwareId is bound as a parameter rather than spliced into text.
                DbCommand dbCmd = db.getStoredProcCommand("GetMenuListOrderByType");
                dbCmd.CommandType = CommandType.StoredProcedure;
                db.addInParameter(dbCmd, "@RightsFor", DbType.String, "M");
                db.addInParameter(dbCmd, "@SoftwareId", DbType.String, softwareId);
                return db.ExecuteDataset(con, dbCmd);
            }
        }


        public DataSet getNewMenuItems(string softwareId)
        {
            // MenuItem is joined to itself to fetch each item's parent name as MenuParentName.
            // With the LEFT OUTER JOIN, an item whose ParentID matches no MenuItemID still
            // appears, with a null parent name. Rows are limited to RightsFor M, the escaped
            // softwareId, and R and T both 0, and come highest SlNo first.
            string sqlCmd = "SELECT  MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.ParentID, MenuItem.Type, MenuItem.MISelect, MenuItem.MIDelete, " +
                                    "MenuItem.MIInsert, MenuItem.MIModify, MenuItem.MIPrint, MenuItem.MIViewAdv, MenuItem.SlNo,  " +
                                    "MenuItem.SoftwareId, MenuItem_1.MenuName AS MenuParentName  " +
                                    "FROM MenuItem LEFT OUTER JOIN  " +
                                    "MenuItem AS MenuItem_1 ON MenuItem.ParentID = MenuItem_1.MenuItemID " +
                                    "WHERE MenuItem.RightsFor = 'M' AND MenuItem.SoftwareId = '" + (softwareId ?? string.Empty).Replace("'", "''") + "' AND MenuItem.R = 0 AND MenuItem.T = 0 " +
                                    "ORDER BY MenuItem.SlNo DESC";

            DataBase db = new DataBase();
            DataSet ds;

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }



        /// <summary>
        /// ReplanceTranNo
        /// </summary>
        /// <param name="userRoleDS">UserRoleDS</param>
        private void replanceTranNo(UserRoleDS userRoleDS)
        {
            // Writes the number from TranDB.getTranNo into the Tno column of the first Rolemast
            // row only; an empty table throws here, which post reports as a DALException.
            String tno = TranDB.getTranNo();
            userRoleDS.Tables[UserRoleDS.RolemastDataTable.TableName].Rows[0][UserRoleDS.RolemastDataTable.TnoColumn.ColumnName] = tno;
        }


        /// <summary>
        /// to check UserRoleByRoleId
        /// </summary>
        /// <param name="roleId">String</param>
        public string checkUserRoleByRoleId(string roleId)
        {
            DataBase db = new DataBase();
            string sqlCmd = "SELECT UserRoleID,AppUserID FROM UserRole" +
                            " where UserRole.R=0 and UserRole.T=0" +
                            " and UserRole.RolemastID='" + (roleId ?? string.Empty).Replace("'", "''") + "' ";
            string retValue;

            using (IDbConnection con = db.GetConnection())
            {
                // The same cast rules as in getByRoleName apply to this scalar.
                retValue = (string)db.ExecuteScalar(con, CommandType.Text, sqlCmd);
            }

            return retValue;
        }

        /// <summary>
        /// Get Entityproperty
        /// </summary>
        /// <param name="rolemastID">String</param>
        public DataSet getentityproperty(string rolemastID)
        {
            DataBase db = new DataBase();
            string sqlCmd = "SELECT Rolemast.mid FROM  Rolemast WHERE (Rolemast.T = 0) AND (Rolemast.R = 0) AND Rolemast.RolemastId='" + (rolemastID ?? string.Empty).Replace("'", "''") + "'";
            DataSet ds;

            using (IDbConnection con = db.GetConnection())
            {
                ds = db.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }

            return ds;
        }

        /// <summary>
        /// isAssignedMenu
        /// </summary>
        /// <param name="roleMastId">String</param>
        /// <param name="menuItemID">String</param>
        public bool isAssignedMenu(string roleMastId, string menuItemID)
        {
            string sqlCmd = @"SELECT UserM.UserMID FROM Rolemast " +
                            "INNER JOIN  UserM ON Rolemast.RolemastID = UserM.RolemastID  " +
                            "WHERE Rolemast.R= 0 AND Rolemast.T = 0 AND UserM.R = 0 AND  " +
                            "Rolemast.RolemastID = '" + (roleMastId ?? string.Empty).Replace("'", "''") + "' AND UserM.MenuItemID ='" + (menuItemID ?? string.Empty).Replace("'", "''") + "'";
            Object result;

            DataBase db = new DataBase();

            using (IDbConnection con = db.GetConnection())
            {
                result = db.ExecuteScalar(con, CommandType.Text, sqlCmd);
            }

            // Any non-null, non-DBNull scalar counts as assigned, so a single matching UserM row
            // is enough; UserM is filtered on R only, not T.
            if ((result != null) && (result != DBNull.Value))
                return true;

            return false;
        }
    }
}
