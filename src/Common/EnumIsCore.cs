namespace Common
{
    /// <summary>
    /// Whether a location is the core (head office) database or a branch of it.
    /// </summary>
    public enum EnumIsCore
    {
        NotCore = 0,
        Core = 1
    }
}
