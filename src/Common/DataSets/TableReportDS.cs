using System.Data;

namespace Common
{
    /// <summary>
    /// A table of the generic query reports and its log.
    /// </summary>
    public class TableReportDS : DataSet
    {
        public TableReportDS()
        {
            DataSetName = "TableReportDS";
            DataSetSchema.addTable(this, "GQTblMast", "GQTblMastID", "TableName", "Alias");
            DataSetSchema.addLogMast(this);
        }
    }
}
