using System.Data;

namespace Common
{
    /// <summary>
    /// A user whose menu items are saved, and its log.
    /// </summary>
    public class UserMenuItemDS : DataSet
    {
        public UserMenuItemDS()
        {
            DataSetName = "UserMenuItemDS";
            DataSetSchema.addTable(this, "AppUser", "AppUserID", "AppUserName");
            DataSetSchema.addLogMast(this);
        }
    }
}
