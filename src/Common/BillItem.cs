namespace Common.Model
{
    /// <summary>
    /// The accounts of a bill type's trade item.
    /// </summary>
    public class BillItem
    {
        public string acmastID;
        public string acsubID;
        public string vatAcmastID;
    }
}
