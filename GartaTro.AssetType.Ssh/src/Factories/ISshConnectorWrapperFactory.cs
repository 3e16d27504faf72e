/*
 * Contract for building a command runner from SSH configuration, an underlying connector, tracing
 * and telemetry, so callers depend only on the wrapper interface.
 */
using GartaTro.AssetType.Ssh.ConnectorWrappers;
using GartaTro.AssetType.Ssh.Configuration;
using SshConfig = GartaTro.AssetType.Ssh.Configuration.SshConfig;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Telemetry;
using GartaTro.Ssh.Client;

namespace GartaTro.AssetType.Ssh.Factories
{
    public interface ISshConnectorWrapperFactory
    {
        ISshConnectorWrapper Create(SshConfig config, ISshConnector connector, ITrace trace, ITelemetryCollector telemetry);
    }
}
