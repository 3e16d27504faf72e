/*
 * Builds the wrapper that runs SSH commands, either around a connector the caller supplies or
 * around a new client built from the configuration.
 */
using GartaTro.AssetType.Ssh.ConnectorWrappers;
using GartaTro.AssetType.Ssh.ConnectorWrappers.Impl;
using GartaTro.AssetType.Ssh.Configuration;
using SshConfig = GartaTro.AssetType.Ssh.Configuration.SshConfig;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry;
using GartaTro.Ssh.Client;
using System.Net;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Ssh.Factories.Impl
{
    [ExcludeFromCodeCoverage]
    public class SshConnectorWrapperFactory : ISshConnectorWrapperFactory
    {
        public ISshConnectorWrapper Create(SshConfig config, ISshConnector connector, ITrace trace, ITelemetryCollector telemetry)
        {
            // A non-null connector is always used as given. Otherwise a client is built from host,
            // port, user and password. The password is passed through NetworkCredential to read
            // its plain Password value, the port is cast to int and the connection timeout is applied.
            ISshConnector sshClient = connector;
            if (sshClient == null)
            {
                var client = new RapidDiscoverySshClient(config.Host, (int)config.Port, config.SshUsername, new NetworkCredential(string.Empty, config.SshPassword).Password);
                client.ConnectionInfo.Timeout = config.ConnectionTimeout;
                sshClient = new SshConnector(client);
            }

            return new SshConnectorWrapper(config, sshClient, trace, telemetry);
        }
    }
}
