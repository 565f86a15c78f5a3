// Part of a plain stand-in for Microsoft SQL Server used by tests and the example, not an engine.
using System.Data.Common;

namespace SqlServerStandIn
{
    /// <summary>The provider factory; register it under the invariant name "SqlServerStandIn".</summary>
    public sealed class StandInFactory : DbProviderFactory
    {
        /// <summary>The one instance (DbProviderFactories looks for this public static field).</summary>
        public static readonly StandInFactory Instance = new StandInFactory();

        private StandInFactory()
        {
        }

        public override DbConnection CreateConnection() => new StandInConnection();

        public override DbCommand CreateCommand() => new StandInCommand();

        public override DbParameter CreateParameter() => new StandInParameter();

        public override DbDataAdapter CreateDataAdapter() => new StandInDataAdapter();

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new DbConnectionStringBuilder();
    }
}
