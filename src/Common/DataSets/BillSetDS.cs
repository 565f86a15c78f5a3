/*
 * Builds an empty DataSet of an untyped AllMast table for the bill type, its BillTypeSet settings
 * and the LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Bill sets: the master of the bill type, its settings and their log.
    /// </summary>
    public class BillSetDS : DataSet
    {
        public BillSetDS()
        {
            DataSetName = "BillSetDS";
            DataSetSchema.addTable(this, "AllMast", "AllMastId", "Name", "EntityId", "AllParentId", "AllActId",
                "AllSuperId", "NoMastId", "Type:int", "SecId", "Pfix", "MId");
            // BillTypeSet shares AllMastId with AllMast, but no relation or key is declared, so
            // nothing ties the two tables; columns such as IsFixedParty and LockAfterPrint are
            // ints.
            DataSetSchema.addTable(this, "BillTypeSet", "BillTypeSetId", "AllMastId", "AcMastId", "AcSubId",
                "AcHeadId", "IsFixedParty:int", "TradeHeadTypeId", "TradeId", "RoundOffType:int", "IsLineNar:int",
                "PriceListId", "GwnPriceLstId", "OverRide:int", "LayoutType:int", "RepName", "LockAfterPrint:int");
            DataSetSchema.addLogMast(this);
        }
    }
}
