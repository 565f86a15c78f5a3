/*
 * Builds an empty DataSet of one Acmast table of account groups and the LogMast table; each table
 * gets the six shared row fields after its listed columns.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Account groups and their log.
    /// </summary>
    public class AccountGroupDS : DataSet
    {
        public AccountGroupDS()
        {
            DataSetName = "AccountGroupDS";
            DataSetSchema.addTable(this, "Acmast", "AcMastId", "Account", "AcParentId", "AcSuperId", "AcActId",
                "RefAcMastId", "Type:int", "BalSheet:int", "DrCr:int");
            DataSetSchema.addLogMast(this);
        }
    }
}
