/*
 * Builds an empty DataSet of one Plcodemast table, with int IntCode, Type and IsAllow, a decimal
 * DecValue and string others, plus LogMast.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// A PL code and its log.
    /// </summary>
    public class PlCodeMastDS : DataSet
    {
        public PlCodeMastDS()
        {
            DataSetName = "PlCodeMastDS";
            DataSetSchema.addTable(this, "Plcodemast", "PlcodemastId", "PlcodeName", "PLCode", "NameK", "PLParentId", "PLEntityId",
                "IntCode:int", "StrCode", "DecValue:decimal", "Type:int", "IsAllow:int", "Remark");
            DataSetSchema.addLogMast(this);
        }
    }
}
