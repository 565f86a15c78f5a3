using System.Data;
using System.Data.Common;

namespace Common
{
    public partial class DataBase
    {
        #region - - - Filling - - -
        /// <summary>
        /// Fills the DataSet with the command's results, the first into the named table.
        /// </summary>
        public void FillDataset(IDbConnection connection, DbCommand command, DataSet ds, string tableName)
        {
            FillDataset(connection, command, ds, new string[] { tableName });
        }

        /// <summary>
        /// Fills the DataSet with the command's results, each into the table of the same place in tableNames.
        /// </summary>
        public void FillDataset(IDbConnection connection, DbCommand command, DataSet ds, string[] tableNames)
        {
            if (command.Connection == null || command.Connection != connection)
            {
                command.Connection = (DbConnection)connection;
            }
            using (DbDataAdapter adapter = database.DbProviderFactory.CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                for (int i = 0; i < tableNames.Length; i++)
                {
                    adapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, tableNames[i]);
                }
                adapter.Fill(ds);
            }
        }

        public void FillDataset(IDbConnection connection, CommandType commandType, string commandText, DataSet ds, string[] tableNames)
        {
            FillDataset(connection, createCommand(commandType, commandText), ds, tableNames);
        }

        public void FillDataset(IDbConnection connection, CommandType commandType, string commandText, DataSet ds, string tableName)
        {
            FillDataset(connection, createCommand(commandType, commandText), ds, new string[] { tableName });
        }

        /// <summary>
        /// Fills the DataSet with the command's results on a connection of its own.
        /// </summary>
        public void FillDataset(DbCommand command, DataSet ds, string tableName)
        {
            using (IDbConnection connection = GetConnection())
            {
                FillDataset(connection, command, ds, tableName);
            }
        }
        #endregion
    }
}
