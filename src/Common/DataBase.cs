/*
 * Wraps an Enterprise Library Database built from a named connection string or from a provider
 * name and connection string. Every command, parameter and data adapter in the class comes from
 * that one object. GetConnection hands out an open connection that the caller must dispose. The
 * Execute overloads that take a transaction bind the command to it and run on its connection, and
 * the fill and update code builds on these helpers.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Common
{
    /// <summary>
    /// The data layer's access to the database: connections, commands, and the saving and filling of DataSets.
    /// </summary>
    public partial class DataBase
    {
        /// <summary>
        /// The connection string used by the parameterless constructor and by
        /// getDefaultProviderName.
        /// </summary>
        private const string defaultKey = "DefaultDB";
        private Database database;

        #region - - - Constructors - - -
        /// <summary>
        /// The database of the connection string DefaultDB.
        /// </summary>
        public DataBase()
            : this(defaultKey)
        {
        }

        /// <summary>
        /// The database of the connection string of that name in the configuration.
        /// </summary>
        public DataBase(string keyVal)
        {
            // The connection string and provider of that name are read from the application's
            // configuration.
            database = DatabaseFactory.CreateDatabase(keyVal);
        }

        /// <summary>
        /// The database of a connection string, through the provider of that invariant name.
        /// </summary>
        public DataBase(string provider, string connStr)
        {
            // provider is an invariant name registered with DbProviderFactories, such as
            // System.Data.SqlClient.
            database = new GenericDatabase(connStr, DbProviderFactories.GetFactory(provider));
        }
        #endregion

        #region - - - Connection - - -
        public static string getDefaultProviderName()
        {
            // When there is no DefaultDB entry, the indexer gives null and reading ProviderName
            // throws.
            return ConfigurationManager.ConnectionStrings[defaultKey].ProviderName;
        }

        /// <summary>
        /// An open connection to the database.
        /// </summary>
        public IDbConnection GetConnection()
        {
            DbConnection connection = database.CreateConnection();
            // The connection is opened before it is returned; the caller owns it, as the methods
            // here show by disposing it with using.
            connection.Open();
            return connection;
        }

        public string getDataBaseName()
        {
            using (IDbConnection connection = GetConnection())
            {
                return connection.Database;
            }
        }

        /// <summary>
        /// The server's date and time.
        /// </summary>
        public DateTime GetEntrydt()
        {
            object obj;
            using (IDbConnection connection = GetConnection())
            {
                // GETDATE is SQL Server syntax. The query runs on its own connection, outside any
                // transaction of the caller.
                obj = ExecuteScalar(connection, CommandType.Text, "SELECT GETDATE()");
            }
            // A result that is not a DateTime, such as DBNull, falls back to this machine's clock.
            return obj is DateTime ? (DateTime)obj : DateTime.Now;
        }
        #endregion

        #region - - - Commands - - -
        public DbCommand getStoredProcCommand(string storedProcedureName)
        {
            return database.GetStoredProcCommand(storedProcedureName);
        }

        public DbCommand getSqlStringCommand(string query)
        {
            return database.GetSqlStringCommand(query);
        }

        public void addInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            database.AddInParameter(command, name, dbType, value);
        }

        public void addInParameter(DbCommand command, string name, DbType dbType)
        {
            // The parameter is added with a null value, to be set later on the command.
            database.AddInParameter(command, name, dbType, null);
        }

        public void addOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            database.AddOutParameter(command, name, dbType, size);
        }

        public object getParameterValue(DbCommand command, string name)
        {
            return database.GetParameterValue(command, name);
        }

        public DataSet ExecuteDataset(IDbConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteDataset(connection, createCommand(commandType, commandText));
        }

        public DataSet ExecuteDataset(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteDataset(transaction, createCommand(commandType, commandText));
        }

        public DataSet ExecuteDataset(IDbConnection connection, DbCommand command)
        {
            DataSet ds = new DataSet();
            // The first result becomes a table named Table, read by callers as Tables[0]; further
            // results get the adapter's default names Table1, Table2 and so on.
            FillDataset(connection, command, ds, "Table");
            return ds;
        }

        public DataSet ExecuteDataset(IDbTransaction transaction, DbCommand command)
        {
            // The command joins the transaction and runs on the transaction's own connection.
            command.Transaction = (DbTransaction)transaction;
            return ExecuteDataset(transaction.Connection, command);
        }

        public object ExecuteScalar(IDbConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteScalar(connection, createCommand(commandType, commandText));
        }

        public object ExecuteScalar(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteScalar(transaction, createCommand(commandType, commandText));
        }

        public object ExecuteScalar(IDbConnection connection, DbCommand command)
        {
            // Any connection the command already had is replaced.
            command.Connection = (DbConnection)connection;
            return command.ExecuteScalar();
        }

        public object ExecuteScalar(IDbTransaction transaction, DbCommand command)
        {
            command.Transaction = (DbTransaction)transaction;
            return ExecuteScalar(transaction.Connection, command);
        }

        public int ExecuteNonQuery(IDbConnection connection, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(connection, createCommand(commandType, commandText));
        }

        public int ExecuteNonQuery(IDbTransaction transaction, CommandType commandType, string commandText)
        {
            return ExecuteNonQuery(transaction, createCommand(commandType, commandText));
        }

        public int ExecuteNonQuery(IDbConnection connection, DbCommand command)
        {
            command.Connection = (DbConnection)connection;
            return command.ExecuteNonQuery();
        }

        public int ExecuteNonQuery(IDbTransaction transaction, DbCommand command)
        {
            command.Transaction = (DbTransaction)transaction;
            return ExecuteNonQuery(transaction.Connection, command);
        }

        private DbCommand createCommand(CommandType commandType, string commandText)
        {
            // Every command type but StoredProcedure, TableDirect included, is treated as SQL
            // text.
            return commandType == CommandType.StoredProcedure
                ? database.GetStoredProcCommand(commandText)
                : database.GetSqlStringCommand(commandText);
        }
        #endregion
    }
}
