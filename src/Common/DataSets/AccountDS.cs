/*
 * Builds the account DataSet: Acmast, the two extra-head tables that carry AcMastId, and LogMast.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Accounts with their extra heads and their log.
    /// </summary>
    public class AccountDS : DataSet
    {
        public AccountDS()
        {
            DataSetName = "AccountDS";
            DataSetSchema.addTable(this, "Acmast", "AcMastId", "Account", "AccountK", "AcParentId", "AcSuperId",
                "AcActId", "RefAcMastId", "NoMastId", "PName", "PrintOrder:int", "Type:int", "BalSheet:int",
                "DrCr:int", "HasSubAc:int", "LinkSub:int");
            DataSetSchema.addTable(this, "AcHdExtra", "AcHdExtraId", "AcMastId", "IsExpandSubAc:int",
                "IsLnUsedMast:int");
            DataSetSchema.addTable(this, "P20AcHdExtra", "P20AcHdExtraId", "AcMastId");
            // LogMast is added last, so writeRows deletes its rows first and inserts them after
            // the account rows.
            DataSetSchema.addLogMast(this);
        }
    }
}
