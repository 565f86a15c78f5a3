/*
 * Builds an empty DataSet holding a typed AllMast table and the LogMast table, and exposes both by
 * name.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// General masters and their log.
    /// </summary>
    public class AllmastDS : DataSet
    {
        public AllmastDS()
        {
            DataSetName = "AllmastDS";
            // Type is the one int among the listed columns, the others are strings, and the row
            // fields are appended after MId.
            DataSetSchema.addTable(this, new AllMastDataTable(), "AllMastId", "Name", "EntityId", "AllParentId",
                "AllActId", "AllSuperId", "NoMastId", "Type:int", "SecId", "MId");
            DataSetSchema.addLogMast(this);
        }

        public AllMastDataTable AllMast
        {
            get { return (AllMastDataTable)Tables["AllMast"]; }
        }

        public DataTable LogMast
        {
            // The constructor adds this table through addLogMast, so the lookup finds it.
            get { return Tables["LogMast"]; }
        }

        public class AllMastDataTable : DataTable
        {
            public AllMastDataTable()
                : base("AllMast")
            {
            }

            public DataColumn AllMastIdColumn
            {
                get { return Columns["AllMastId"]; }
            }
        }
    }
}
