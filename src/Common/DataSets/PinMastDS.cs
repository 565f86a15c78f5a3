using System.Data;

namespace Common
{
    /// <summary>
    /// A PIN code and its log.
    /// </summary>
    public class PinMastDS : DataSet
    {
        public PinMastDS()
        {
            DataSetName = "PinMastDS";
            DataSetSchema.addTable(this, "PinMast", "PinMastId", "PinCode", "Post");
            DataSetSchema.addLogMast(this);
        }
    }
}
