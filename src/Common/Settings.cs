/*
 * Holds the session's settings in static fields of Settings, each grouping object created up
 * front, so every reader shares the same instances.
 */
namespace Common
{
    /// <summary>
    /// The session's settings, filled by the caller when a user logs in.
    /// </summary>
    public static class Settings
    {
        /// <summary>Table hint spliced after table names in the queries.</summary>
        public static string dbNoLockString = " WITH (NOLOCK) ";
        /// <summary>Prefix of the database's own functions.</summary>
        public static string dbFuncPfix = "dbo.";
        /// <summary>
        /// These start as new empty objects, so reads before login give empty strings and zeros
        /// instead of null.
        /// </summary>
        public static LocationInfo locationInfo = new LocationInfo();
        public static CompanyInfo companyInfo = new CompanyInfo();
        public static UserInfo userInfo = new UserInfo();
        public static SoftwareInfo softwareInfo = new SoftwareInfo();
        public static GeneralSetting generalSetting = new GeneralSetting();
    }

    public class LocationInfo
    {
        /// <summary>
        /// The year dates are kept as strings; Utility.CleanDate parses such a string and formats
        /// it as yyyy-MM-dd.
        /// </summary>
        public string yearStartDt = string.Empty;
        public string yearEndDt = string.Empty;
        public string locationID = string.Empty;
        public string SecID = string.Empty;
        public string itemProductRef = string.Empty;
        /// <summary>
        /// An int defaulting to 0, which matches EnumIsCore.NotCore until the caller sets it.
        /// </summary>
        public int isCore;
        public string locAcActID = string.Empty;
        public string brPfix = string.Empty;
    }

    public class CompanyInfo
    {
        public string ActivePHID = string.Empty;
        public string aiscustomerID = string.Empty;
        public string hoLocID = string.Empty;
    }

    public class UserInfo
    {
        public string userId = string.Empty;
        public string homeLocId = string.Empty;
        public string ruleSetId = string.Empty;
    }

    public class SoftwareInfo
    {
        public string softwareId = string.Empty;
        public int IsPDataInSameDB;
    }

    public class GeneralSetting
    {
        public string lang = string.Empty;
    }
}
