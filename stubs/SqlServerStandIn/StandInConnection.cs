// Part of a plain stand-in for Microsoft SQL Server used by tests and the example, not an engine.
using System;
using System.Data;
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>
    /// A connection to the stand-in: "Initial Catalog" (or "Database") names the database whose loaded
    /// tables answer, "Data Source" (or "Server") is only remembered.
    /// </summary>
    public class StandInConnection : DbConnection
    {
        private string connectionString = "";
        private string initialDatabase = "";
        private string database = "";
        private string dataSource = "";
        private ConnectionState state = ConnectionState.Closed;

        public StandInConnection()
        {
        }

        public StandInConnection(string connectionString) => ConnectionString = connectionString;

        /// <summary>
        /// Any keyword is accepted, and the string may be changed while open. SqlConnection throws
        /// ArgumentException for unknown keywords and InvalidOperationException when set on an open
        /// connection.
        /// </summary>
        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = value ?? "" };
                connectionString = value ?? "";
                initialDatabase = Read(builder, "Initial Catalog", "Database");
                dataSource = Read(builder, "Data Source", "Server");
                database = initialDatabase;
            }
        }

        public override string Database => database;

        public override string DataSource => dataSource;

        /// <summary>
        /// Fixed here and readable while closed, unlike SqlConnection, which throws
        /// InvalidOperationException when closed.
        /// </summary>
        public override string ServerVersion => "15.00.0000";

        public override ConnectionState State => state;

        protected override DbProviderFactory DbProviderFactory => StandInFactory.Instance;

        public override void Open()
        {
            if (state == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
            state = ConnectionState.Open;
        }

        /// <summary>Closes the connection; like a pooled SqlConnection it goes back to its Initial Catalog.</summary>
        public override void Close()
        {
            state = ConnectionState.Closed;
            database = initialDatabase;
        }

        /// <summary>
        /// Works on a closed connection and on any name. SqlConnection throws
        /// InvalidOperationException unless the connection is open.
        /// </summary>
        public override void ChangeDatabase(string databaseName)
        {
            if (string.IsNullOrEmpty(databaseName)) throw new ArgumentException("A database name is needed.", "databaseName");
            database = databaseName;
        }

        /// <summary>
        /// Several transactions may be begun at once, whereas SqlConnection refuses parallel
        /// transactions.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (state != ConnectionState.Open) throw new InvalidOperationException("The connection is not open.");
            return new StandInTransaction(this, isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel);
        }

        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };

        private static string Read(DbConnectionStringBuilder builder, string key, string otherKey)
        {
            object value;
            if (builder.TryGetValue(key, out value) || builder.TryGetValue(otherKey, out value))
            {
                return Convert.ToString(value) ?? "";
            }
            return "";
        }
    }

    /// <summary>A transaction that changes nothing: Commit and Rollback only mark it done.</summary>
    public class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection connection;
        private readonly IsolationLevel isolationLevel;

        internal StandInTransaction(StandInConnection connection, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.isolationLevel = isolationLevel;
        }

        /// <summary>Whether Commit or Rollback has been called.</summary>
        public bool IsDone { get; private set; }

        public bool IsCommitted { get; private set; }

        public override IsolationLevel IsolationLevel => isolationLevel;

        protected override DbConnection DbConnection => connection;

        public override void Commit()
        {
            if (IsDone) throw new InvalidOperationException("This transaction has completed; it is no longer usable.");
            IsDone = true;
            IsCommitted = true;
        }

        public override void Rollback()
        {
            if (IsDone) throw new InvalidOperationException("This transaction has completed; it is no longer usable.");
            IsDone = true;
        }
    }
}
