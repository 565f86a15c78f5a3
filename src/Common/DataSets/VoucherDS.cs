/*
 * Builds an empty DataSet of a Billmast voucher, its ItRefMast, AcRefMast and AcRefDet reference
 * tables and LogMast; Billmast and AcRefMast are keyed on their ids.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// A voucher (bill) with its references, and its log.
    /// </summary>
    public class VoucherDS : DataSet
    {
        public VoucherDS()
        {
            DataSetName = "VoucherDS";
            DataTable billmast = DataSetSchema.addTable(this, "Billmast", "BillmastId", "BillNo", "Dt:DateTime", "RefNo", "TotDr:decimal", "TotCr:decimal", "AcSubId",
                "VcTypeId", "VcTypeSubId", "NoMastId", "NoEntryType:int", "Pfix", "Vcno:int", "Sfix", "SecId");
            // Keying on the id lets Rows.Find fetch the bill by its id and rejects a duplicate id.
            billmast.PrimaryKey = new DataColumn[] { billmast.Columns[0] };
            // ItRefMast has only its id and the shared row fields.
            DataSetSchema.addTable(this, "ItRefMast", "ItRefMastId");
            DataTable acRefMast = DataSetSchema.addTable(this, "AcRefMast", "AcRefMastId", "RefNo", "BillMastId", "AcMastId", "VoucherId");
            acRefMast.PrimaryKey = new DataColumn[] { acRefMast.Columns[0] };
            DataSetSchema.addTable(this, "AcRefDet", "AcRefDetId", "AcRefMastId", "RefType:int");
            DataSetSchema.addLogMast(this);
        }
    }
}
