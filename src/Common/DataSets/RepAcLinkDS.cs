using System.Data;

namespace Common
{
    /// <summary>
    /// A report account link and its log.
    /// </summary>
    public class RepAcLinkDS : DataSet
    {
        public RepAcLinkDS()
        {
            DataSetName = "RepAcLinkDS";
            DataSetSchema.addTable(this, "RepAcLink", "RepAcLinkId", "AcMastId", "DispName", "PrintOrder:int");
            DataSetSchema.addLogMast(this);
        }
    }
}
