// Replacement for Microsoft.Practices.EnterpriseLibrary.Data (no registry serves it): only the members
// that DataAccess calls, working over System.Data.Common.
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// A database of any ADO.NET provider.
    /// </summary>
    public class GenericDatabase : Database
    {
        public GenericDatabase(string connectionString, DbProviderFactory dbProviderFactory)
            : base(connectionString, dbProviderFactory)
        {
        }
    }
}
