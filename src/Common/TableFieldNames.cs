namespace Common
{
    /// <summary>
    /// Names of table columns.
    /// </summary>
    public static class TableFieldNames
    {
        public const string ItName = "ItName";
        public const string Type = "Type";
        public const string CitCode = "CitCode";
        public const string T = "T";
    }
}
