using System.Data;

namespace Common
{
    /// <summary>
    /// A provision (ProvTrMast, or BillMast for voucher type #403) and its log.
    /// </summary>
    public class ProvTrDS : DataSet
    {
        public ProvTrDS()
        {
            DataSetName = "ProvTrDS";
            DataSetSchema.addTable(this, "ProvTrMast", "ProvTrMastId", "VcTypeId", "BillMastId", "FromDt:DateTime", "ToDt:DateTime",
                "BillNo", "Dt:DateTime", "NoMastId", "NoEntryType:int", "Pfix", "Vcno:int", "Sfix", "SecId");
            DataSetSchema.addTable(this, "BillMast", "BillMastId", "VcTypeId", "BillNo", "Dt:DateTime", "NoMastId", "NoEntryType:int",
                "Pfix", "Vcno:int", "Sfix", "SecId");
            DataSetSchema.addLogMast(this);
        }
    }
}
