using System.Data;

namespace Common
{
    /// <summary>
    /// A location or section and its log.
    /// </summary>
    public class LocDS : DataSet
    {
        public LocDS()
        {
            DataSetName = "LocDS";
            DataSetSchema.addTable(this, "locSec", "locSecId", "Name", "BrPfix", "YearStartDt:DateTime", "YearEndDt:DateTime");
            DataSetSchema.addLogMast(this);
        }
    }
}
