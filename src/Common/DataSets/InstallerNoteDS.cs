/*
 * Builds an empty DataSet of one InstallerNote table; it adds no LogMast table.
 */
using System.Data;

namespace Common
{
    /// <summary>
    /// Installer notes.
    /// </summary>
    public class InstallerNoteDS : DataSet
    {
        public InstallerNoteDS()
        {
            DataSetName = "InstallerNoteDS";
            DataSetSchema.addTable(this, "InstallerNote", "InstallerNoteId", "ModuleId", "DevDesc");
        }
    }
}
