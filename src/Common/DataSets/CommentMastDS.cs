/*
 * Builds an empty DataSet of one CommentMast table, whose Dt column is a DateTime and whose other
 * listed columns are strings, plus LogMast.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Comments and their log.
    /// </summary>
    public class CommentMastDS : DataSet
    {
        public CommentMastDS()
        {
            DataSetName = "CommentMastDS";
            DataSetSchema.addTable(this, "CommentMast", "CommentMastId", "Dt:DateTime", "Note", "UN", "FactTableId",
                "MId");
            DataSetSchema.addLogMast(this);
        }
    }
}
