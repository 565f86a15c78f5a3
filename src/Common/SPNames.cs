namespace Common
{
    /// <summary>
    /// Names of the database's stored procedures.
    /// </summary>
    public static class SPNames
    {
        public const string GetNewPrimaryID = "GetNewPrimaryID";
        public const string GetNewPrimaryIDSmall = "GetNewPrimaryIDSmall";
        public const string GetNewSequenceID = "GetNewSequenceID";
        public const string RecreateControl = "RecreateControl";
    }
}
