using System.Data;

namespace Common
{
    /// <summary>
    /// A numbering master and its log.
    /// </summary>
    public class NomastDS : DataSet
    {
        public NomastDS()
        {
            DataSetName = "NomastDS";
            DataSetSchema.addTable(this, "Nomast", "NoMastId", "Name", "Abrv", "NoGenCode", "NoMastType", "BrPrefixType:int", "SecId");
            DataSetSchema.addLogMast(this);
        }
    }
}
