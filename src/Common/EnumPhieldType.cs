namespace Common
{
    /// <summary>
    /// The field that an item was found by.
    /// </summary>
    public enum EnumPhieldType
    {
        ITNAME,
        CITCODE
    }
}
