/*
 * Builds an empty DataSet of an AppUser row, its UserM menu rights and the LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// A user, its menu items and its log.
    /// </summary>
    public class UserMenuItemDS : DataSet
    {
        public UserMenuItemDS()
        {
            DataSetName = "UserMenuItemDS";
            DataSetSchema.addTable(this, "AppUser", "AppUserID", "AppUserName");
            // Each right, from MISelect to MIViewAdv, is an int column alongside Type.
            DataSetSchema.addTable(this, "UserM", "UserMID", "AppUserID", "MenuItemId", "RolemastID", "Type:int", "MISelect:int",
                "MIDelete:int", "MIInsert:int", "MIModify:int", "MIPrint:int", "MIViewAdv:int");
            DataSetSchema.addLogMast(this);
        }
    }
}
