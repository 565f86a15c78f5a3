/*
 * Builds an empty DataSet of RuleSet rows, UserConfig rows that hold a rule set, configuration and
 * user by id, and LogMast.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Rule sets, their user configurations and their log.
    /// </summary>
    public class ConfigRuleDS : DataSet
    {
        public ConfigRuleDS()
        {
            DataSetName = "ConfigRuleDS";
            DataSetSchema.addTable(this, "RuleSet", "RuleSetId", "RuleSetName");
            DataSetSchema.addTable(this, "UserConfig", "UserConfigId", "RuleSetId", "ConfigMastId", "AppUserId",
                "ValueType", "NumValue:decimal", "DtValue:DateTime", "CharValue", "CharSubValue");
            DataSetSchema.addLogMast(this);
        }
    }
}
