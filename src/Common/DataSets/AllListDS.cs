/*
 * Builds an empty DataSet holding a typed AllList table of parent chains, and adds no LogMast
 * table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Parent chains of the general masters.
    /// </summary>
    public class AllListDS : DataSet
    {
        public AllListDS()
        {
            DataSetName = "AllListDS";
            DataSetSchema.addTable(this, new AllListDataTable(), "AllListId", "AllParentId", "AllMastId", "SlNo:int");
        }

        public AllListDataTable AllList
        {
            // The cast holds because the constructor adds an AllListDataTable, whose base
            // constructor names it AllList.
            get { return (AllListDataTable)Tables["AllList"]; }
        }

        public class AllListDataTable : DataTable
        {
            public AllListDataTable()
                : base("AllList")
            {
            }

            public DataColumn AllListIdColumn
            {
                get { return Columns["AllListId"]; }
            }
        }
    }
}
