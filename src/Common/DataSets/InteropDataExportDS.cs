using System.Data;

namespace Common
{
    /// <summary>
    /// Data export maps, their columns and their log.
    /// </summary>
    public class InteropDataExportDS : DataSet
    {
        public InteropDataExportDS()
        {
            DataSetName = "InteropDataExportDS";
            DataSetSchema.addTable(this, "IntExportMast", "IntExportMastId", "Name");
            DataSetSchema.addTable(this, "IntExportDet", "IntExportDetId", "IntExportMastId", "ColOrder:int");
            DataSetSchema.addLogMast(this);
        }
    }
}
