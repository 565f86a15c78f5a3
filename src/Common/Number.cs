/*
 * Carries one generated number: the finished text, its numeric part, each prefix piece and the
 * generation switches, with strings starting empty and ints at zero.
 */
namespace Common
{
    /// <summary>
    /// A number that NomastDB generates: its parts, the whole number and the configuration it follows.
    /// </summary>
    public class Number
    {
        /// <summary>
        /// Starting the strings empty rather than null lets them be concatenated or compared
        /// without null checks.
        /// </summary>
        public string no = string.Empty;
        public int vcNo;
        public string pPfix = string.Empty;
        public string sPfix = string.Empty;
        public string secPfix = string.Empty;
        public string locPfix = string.Empty;
        public string acPfix = string.Empty;
        public string shortAc = string.Empty;
        public string noGenCode = string.Empty;
        public string sqSaparator = string.Empty;
        public string pZero = string.Empty;
        public string talukCode = string.Empty;
        public string districtCode = string.Empty;
        public string phId = string.Empty;
        public string prdTypeId = string.Empty;
        public int enablePfix;
        public int enableSfix;
        public int chkDupli;
        public int sqFillType;
        public int noEntryType;
    }
}
