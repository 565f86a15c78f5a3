// Replacement for Microsoft.Practices.EnterpriseLibrary.Data (no registry serves it): only the members
// that DataAccess calls, working over System.Data.Common.
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// A database named by a connection string and the provider factory that makes its objects.
    /// </summary>
    public abstract class Database
    {
        private readonly string connectionString;
        private readonly DbProviderFactory dbProviderFactory;

        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            this.connectionString = connectionString;
            this.dbProviderFactory = dbProviderFactory;
        }

        public string ConnectionString
        {
            get { return connectionString; }
        }

        public DbProviderFactory DbProviderFactory
        {
            get { return dbProviderFactory; }
        }

        public virtual DbConnection CreateConnection()
        {
            DbConnection connection = dbProviderFactory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            return CreateCommand(CommandType.Text, query);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, value);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, System.DBNull.Value);
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[name].Value;
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            return ExecuteDataSet(CreateCommand(commandType, commandText));
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            using (DbConnection connection = OpenConnection())
            {
                command.Connection = connection;
                return Fill(command);
            }
        }

        public DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            command.Connection = transaction.Connection;
            command.Transaction = transaction;
            return Fill(command);
        }

        public object ExecuteScalar(DbCommand command)
        {
            using (DbConnection connection = OpenConnection())
            {
                command.Connection = connection;
                return command.ExecuteScalar();
            }
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection connection = OpenConnection())
            {
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Opens a new connection for each call and disposes it when the call ends. Enterprise
        /// Library's Database instead shares one open connection among calls made inside the same
        /// ambient TransactionScope.
        /// </summary>
        private DbConnection OpenConnection()
        {
            DbConnection connection = CreateConnection();
            connection.Open();
            return connection;
        }

        private DataSet Fill(DbCommand command)
        {
            DataSet ds = new DataSet();
            using (DbDataAdapter adapter = dbProviderFactory.CreateDataAdapter())
            {
                adapter.SelectCommand = command;
                adapter.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// Null or empty text is not checked here. Enterprise Library's GetSqlStringCommand and
        /// GetStoredProcCommand throw ArgumentException for a null or empty query or procedure
        /// name.
        /// </summary>
        private DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            DbCommand command = dbProviderFactory.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        private void AddParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = direction;
            parameter.Value = value ?? System.DBNull.Value;
            command.Parameters.Add(parameter);
        }
    }
}
