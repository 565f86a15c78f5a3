/*
 * Builds an empty DataSet of one AppUser table, with all its listed columns strings, and the
 * LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// A user and its log.
    /// </summary>
    public class UserDS : DataSet
    {
        public UserDS()
        {
            DataSetName = "UserDS";
            DataSetSchema.addTable(this, "AppUser", "AppUserId", "AppUserName", "FullName", "Password", "HomeLocId", "HomeSecId",
                "RuleSetId", "PartyMastId");
            DataSetSchema.addLogMast(this);
        }
    }
}
