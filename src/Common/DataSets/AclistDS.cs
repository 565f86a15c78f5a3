using System.Data;

namespace Common
{
    /// <summary>
    /// Parent chains of the accounts.
    /// </summary>
    public class AclistDS : DataSet
    {
        public AclistDS()
        {
            DataSetName = "AclistDS";
            DataSetSchema.addTable(this, "AcList", "AcListId", "AcParentId", "AcMastId", "Slno:int");
        }
    }
}
