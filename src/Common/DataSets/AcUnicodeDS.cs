using System.Data;

namespace Common
{
    /// <summary>
    /// Account names in another language and their log.
    /// </summary>
    public class AcUnicodeDS : DataSet
    {
        public AcUnicodeDS()
        {
            DataSetName = "AcUnicodeDS";
            DataSetSchema.addTable(this, "AcUnicode", "AcUnicodeId", "AcMastId", "Lang");
            DataSetSchema.addLogMast(this);
        }
    }
}
