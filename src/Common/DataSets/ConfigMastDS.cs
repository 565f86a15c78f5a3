/*
 * Builds an empty DataSet of one ConfigMast table and the LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Configurations and their log.
    /// </summary>
    public class ConfigMastDS : DataSet
    {
        public ConfigMastDS()
        {
            DataSetName = "ConfigMastDS";
            // A configuration's value has one column per kind: NumValue decimal, DtValue DateTime,
            // CharValue, CharSubValue and AnyValue strings, beside the string ValueType.
            DataSetSchema.addTable(this, "ConfigMast", "ConfigMastId", "ConfigName", "Remark", "Inbuilt:int",
                "ConfigCategoryId", "IsRisk:int", "Type:int", "ParentId", "ConfigType", "ConfigKind", "RuleSetId",
                "ValueType", "NumValue:decimal", "DtValue:DateTime", "CharValue", "CharSubValue", "AnyValue",
                "ErrorMessage", "MId");
            DataSetSchema.addLogMast(this);
        }
    }
}
