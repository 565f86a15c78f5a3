/*
 * Builds an empty DataSet of an ItemLevelMast header, its ItemLevelDet item rows and the LogMast
 * table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Item stock levels, their items and their log.
    /// </summary>
    public class ItemLevelDS : DataSet
    {
        public ItemLevelDS()
        {
            DataSetName = "ItemLevelDS";
            DataSetSchema.addTable(this, "ItemLevelMast", "ItemLevelMastId", "Dt:DateTime", "RefNo", "MId");
            // Each item row holds its own Dt and decimal MinQty, MinRatePer, MaxQty and MaxRatePer
            // values.
            DataSetSchema.addTable(this, "ItemLevelDet", "ItemLevelDetId", "ItemLevelMastId", "ItMastId",
                "Dt:DateTime", "MinQty:decimal", "MinRatePer:decimal", "MaxQty:decimal", "MaxRatePer:decimal");
            DataSetSchema.addLogMast(this);
        }
    }
}
