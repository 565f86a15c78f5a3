/*
 * Builds an empty DataSet of one PlaceMast table with PlaceName and PlaceParentId string columns,
 * and the LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// A place and its log.
    /// </summary>
    public class PlaceMastDS : DataSet
    {
        public PlaceMastDS()
        {
            DataSetName = "PlaceMastDS";
            DataSetSchema.addTable(this, "PlaceMast", "PlaceMastId", "PlaceName", "PlaceParentId");
            DataSetSchema.addLogMast(this);
        }
    }
}
