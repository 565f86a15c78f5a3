using System.Data;

namespace Common
{
    /// <summary>
    /// A role and its log.
    /// </summary>
    public class UserRoleDS : DataSet
    {
        public UserRoleDS()
        {
            DataSetName = "UserRoleDS";
            DataSetSchema.addTable(this, RolemastDataTable.TableName, RolemastDataTable.RolemastIDColumn.ColumnName,
                RolemastDataTable.RoleNameColumn.ColumnName);
            DataSetSchema.addLogMast(this);
        }

        /// <summary>
        /// Names of the Rolemast table and its columns.
        /// </summary>
        public static class RolemastDataTable
        {
            public const string TableName = "Rolemast";
            public static readonly DataColumn RolemastIDColumn = new DataColumn("RolemastID");
            public static readonly DataColumn RoleNameColumn = new DataColumn("RoleName");
            public static readonly DataColumn TnoColumn = new DataColumn("TNO");
        }

        /// <summary>
        /// Names of the LogMast table and its columns.
        /// </summary>
        public static class LogMastDataTable
        {
            public const string TableName = "LogMast";
            public static readonly DataColumn LogDescColumn = new DataColumn("LogDesc");
        }
    }
}
