// Replacement for Microsoft.Practices.EnterpriseLibrary.Common (no registry serves it): only what
// DatabaseFactory needs.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>
    /// Thrown when a database named in the configuration can't be made.
    /// </summary>
    public class ActivationException : Exception
    {
        public ActivationException(string message)
            : base(message)
        {
        }
    }
}
