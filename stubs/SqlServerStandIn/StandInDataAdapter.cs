// Part of a plain stand-in for Microsoft SQL Server used by tests and the example, not an engine.
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>
    /// A data adapter working through DbDataAdapter: Fill reads the select command's reader, Update runs
    /// the insert, update and delete commands through ExecuteNonQuery (each logged, each reporting 1 row).
    /// </summary>
    public class StandInDataAdapter : DbDataAdapter
    {
        public StandInDataAdapter()
        {
        }

        public StandInDataAdapter(DbCommand selectCommand) => SelectCommand = selectCommand;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            // The stand-in returns no rows from a write, so there is nothing to copy back into the row;
            // without this the base class would run Insert/Update through ExecuteReader.
            // (Both keeps the output parameters being copied back.)
            if (value.Command != null && (value.Command.UpdatedRowSource & UpdateRowSource.FirstReturnedRecord) != 0)
            {
                value.Command.UpdatedRowSource = value.Command.UpdatedRowSource == UpdateRowSource.Both
                    ? UpdateRowSource.OutputParameters : UpdateRowSource.None;
            }
            base.OnRowUpdating(value);
        }
    }
}
