using System.Data;

namespace Common
{
    /// <summary>
    /// A support log entry.
    /// </summary>
    public class SupportLogDS : DataSet
    {
        public SupportLogDS()
        {
            DataSetName = "SupportLogDS";
            DataSetSchema.addTable(this, "SupportLog", "SupportLogId");
        }
    }
}
