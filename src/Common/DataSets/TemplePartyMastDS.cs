using System.Data;

namespace Common
{
    /// <summary>
    /// A temple party and its log.
    /// </summary>
    public class TemplePartyMastDS : DataSet
    {
        public TemplePartyMastDS()
        {
            DataSetName = "TemplePartyMastDS";
            DataSetSchema.addTable(this, "PartyMastTemple", "PartyMastTempleId", "PartyNo", "Name", "TranNo");
            DataSetSchema.addLogMast(this);
        }
    }
}
