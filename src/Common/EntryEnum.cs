namespace Common
{
    /// <summary>
    /// What a save does with its record.
    /// </summary>
    public enum EntryEnum
    {
        Add,
        Edit,
        Delete
    }
}
