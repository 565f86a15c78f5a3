using System.Data;

namespace Common
{
    /// <summary>
    /// A vehicle and its log.
    /// </summary>
    public class VehicleMastDS : DataSet
    {
        public VehicleMastDS()
        {
            DataSetName = "VehicleMastDS";
            DataSetSchema.addTable(this, VehicleMastDataTable.TableName, VehicleMastDataTable.VehicleMastIdColumn.ColumnName,
                VehicleMastDataTable.VehicleNoColumn.ColumnName, VehicleMastDataTable.VehicleNameColumn.ColumnName, "MenuItemId");
            DataSetSchema.addLogMast(this);
        }

        /// <summary>
        /// Names of the VehicleMast table and its columns.
        /// </summary>
        public static class VehicleMastDataTable
        {
            public const string TableName = "VehicleMast";
            public static readonly DataColumn VehicleMastIdColumn = new DataColumn("VehicleMastId");
            public static readonly DataColumn VehicleNoColumn = new DataColumn("VehicleNo");
            public static readonly DataColumn VehicleNameColumn = new DataColumn("VehicleName");
            public static readonly DataColumn TColumn = new DataColumn("T");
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
