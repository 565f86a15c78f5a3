using System.Data;

namespace Common
{
    /// <summary>
    /// Data sent to the branches and the branches it goes to.
    /// </summary>
    public class DataForBrDS : DataSet
    {
        public DataForBrDS()
        {
            DataSetName = "DataForBrDS";
            DataSetSchema.addTable(this, "DataForBR", "DataForBrId", "FactTable", "FactTableId", "FactEdt",
                "ByteData:byte[]", "SeqNo", "NotifyId");
            DataSetSchema.addTable(this, "DataForBRDet", "DataForBrDetId", "DataForBrId", "DistLocId", "IsSync:int");
        }
    }
}
