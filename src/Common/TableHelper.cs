using System.Data;

namespace SmUtils
{
    /// <summary>
    /// Helpers on DataTables.
    /// </summary>
    public static class TableHelper
    {
        /// <summary>
        /// Marks every row of the table deleted, so that the next update deletes them.
        /// </summary>
        public static void deleteRows(DataTable table)
        {
            // backwards: deleting an added row removes it from the collection
            for (int i = table.Rows.Count - 1; i >= 0; i--)
            {
                table.Rows[i].Delete();
            }
        }
    }
}
