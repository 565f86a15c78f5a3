/*
 * Builds an empty DataSet of a CalcTmpM template, its CalcTmpD lines and the LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Calculation templates, their lines and their log.
    /// </summary>
    public class CalcTmpDS : DataSet
    {
        public CalcTmpDS()
        {
            DataSetName = "CalcTmpDS";
            DataSetSchema.addTable(this, "CalcTmpM", "CalcTmpMId", "Dt:DateTime", "TmpName", "UN");
            // CalcTmpD carries CalcTmpMId as a plain string column; no relation ties it to the
            // master.
            DataSetSchema.addTable(this, "CalcTmpD", "CalcTmpDId", "CalcTmpMId", "CalcType", "PrcntRate:decimal",
                "Amount:decimal", "PrdSlabTrId", "AmountType", "AcMastId", "PrintOrder:int");
            DataSetSchema.addLogMast(this);
        }
    }
}
