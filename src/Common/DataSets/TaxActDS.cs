using System.Data;

namespace Common
{
    /// <summary>
    /// A tax act and its log.
    /// </summary>
    public class TaxActDS : DataSet
    {
        public TaxActDS()
        {
            DataSetName = "TaxActDS";
            DataSetSchema.addTable(this, "TaxAct", "TaxActId", "TaxCode", "Name", "GS", "Remarks");
            DataSetSchema.addLogMast(this);
        }
    }
}
