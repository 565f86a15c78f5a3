/*
 * Builds an empty DataSet of one Form table with an id and a Remark, plus the LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Forms and their log.
    /// </summary>
    public class FormDS : DataSet
    {
        public FormDS()
        {
            DataSetName = "FormDS";
            DataSetSchema.addTable(this, "Form", "FormId", "Remark");
            DataSetSchema.addLogMast(this);
        }
    }
}
