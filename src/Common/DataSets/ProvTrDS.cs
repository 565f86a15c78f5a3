/*
 * Builds an empty DataSet holding both a ProvTrMast and a BillMast table, each keyed on its id,
 * and the LogMast table.
 */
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
            DataTable provTrMast = DataSetSchema.addTable(this, "ProvTrMast", "ProvTrMastId", "VcTypeId", "BillMastId", "FromDt:DateTime", "ToDt:DateTime",
                "BillNo", "Dt:DateTime", "NoMastId", "NoEntryType:int", "Pfix", "Vcno:int", "Sfix", "SecId");
            DataTable billMast = DataSetSchema.addTable(this, "BillMast", "BillMastId", "VcTypeId", "BillNo", "Dt:DateTime", "NoMastId", "NoEntryType:int",
                "Pfix", "Vcno:int", "Sfix", "SecId");
            // Keying column 0, the id, lets Rows.Find look a record up and rejects a second row
            // with the same id; LogMast gets no key.
            provTrMast.PrimaryKey = new DataColumn[] { provTrMast.Columns[0] };
            billMast.PrimaryKey = new DataColumn[] { billMast.Columns[0] };
            DataSetSchema.addLogMast(this);
        }
    }
}
