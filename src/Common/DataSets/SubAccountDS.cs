/*
 * Builds an empty DataSet of an Acmast sub-account row, its AcExtra row and the LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// A sub-account with its extra data, and its log.
    /// </summary>
    public class SubAccountDS : DataSet
    {
        public SubAccountDS()
        {
            DataSetName = "SubAccountDS";
            DataSetSchema.addTable(this, "Acmast", "AcMastId", "Account", "AccountK", "Name", "AcParentId", "NomastId", "NoEntryType:int",
                "IsfromCenter:int", "Pfix", "Pzero", "Vcno:int", "Sfix", "NoLocId", "SecId");
            // AcExtra's first column is AcMastId itself, so its id is the account's id rather than
            // one of its own.
            DataSetSchema.addTable(this, "AcExtra", "AcMastId", "AcSubBaseId", "ActiveType", "LicExpDt:DateTime");
            DataSetSchema.addLogMast(this);
        }
    }
}
