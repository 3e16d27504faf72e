/*
 * Builds an IWmiConnector for a target server from a username and SecureString password.
 */
using System.Security;
using GartaTro.AssetType.Wmi.Contracts;

namespace GartaTro.SyvoVel.Infrastructure
{
    public interface IWmiConnectorFactory
    {
        IWmiConnector CreateConnector(string targetServer, string username, SecureString password);
    }
}
