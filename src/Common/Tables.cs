/*
 * Keeps table names as constants; LogMast matches the table that DataSetSchema.addLogMast adds to
 * the DataSets.
 */
namespace Common
{
    /// <summary>
    /// Names of the database's tables.
    /// </summary>
    public static class Tables
    {
        public const string ConfigMast = "ConfigMast";
        public const string ConsItem = "ConsItem";
        public const string FeatureRole = "FeatureRole";
        public const string LogMast = "LogMast";
        public const string RuleSet = "RuleSet";
        public const string UserConfig = "UserConfig";
    }
}
