// Replacement for Microsoft.Practices.EnterpriseLibrary.Data (no registry serves it): only the members
// that DataAccess calls, working over System.Data.Common and System.Configuration.
using System.Configuration;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// Makes a database from a connection string of the application's configuration.
    /// </summary>
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
            {
                throw new ActivationException("The connection string '" + name + "' is not in the configuration.");
            }
            return new GenericDatabase(settings.ConnectionString, DbProviderFactories.GetFactory(settings.ProviderName));
        }
    }
}
