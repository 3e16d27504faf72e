/*
 * Creates WMI connectors: each CreateConnector call builds a new WmiConnector for the given server
 * and credentials, sharing the single ITrace logger injected into the factory.
 */
using System.Security;
using GartaTro.AssetType.Wmi.Connector;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.SyvoVel.Infrastructure.Impl
{
    public class WmiConnectorFactory : IWmiConnectorFactory
    {
        private readonly ITrace _logger;

        public WmiConnectorFactory(ITrace logger)
        {
            _logger = logger;
        }

        public IWmiConnector CreateConnector(string targetServer, string username, SecureString password)
        {
            return new WmiConnector(_logger, targetServer, username, password);
        }
    }
}
