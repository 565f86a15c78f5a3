using System.Data;

namespace Common
{
    /// <summary>
    /// A period or amount slab and its log.
    /// </summary>
    public class PrdSlabTrDS : DataSet
    {
        public PrdSlabTrDS()
        {
            DataSetName = "PrdSlabTrDS";
            DataSetSchema.addTable(this, "PrdSlabTr", "PrdSlabTrId", "Name", "Dt:DateTime", "PrdSlabTypeId", "GQOperatorID",
                "FLimit:decimal", "TLimit:decimal", "IntwlPrd", "IntwlPrdtype");
            DataSetSchema.addLogMast(this);
        }
    }
}
