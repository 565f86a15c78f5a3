// Plain stand-in for the head office's service (which these machines don't have), not the service:
// only the class that AccountDB.CashChittaAndBalances.cs aliases.
namespace VPNConnectionService
{
    /// <summary>
    /// The service's connection settings; nothing here calls any of its members.
    /// </summary>
    public class ConfigVpnConnection
    {
    }
}
