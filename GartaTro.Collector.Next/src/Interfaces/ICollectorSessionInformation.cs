/*
 * Bundles the services that one collection session shares with adaptors, asset types and
 * consumers: logging, configuration, feature toggles, platform details, a data store, the secrets
 * vault and telemetry.
 */
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface ICollectorSessionInformation : INextRuntimeObject
    {
        ITrace Log { get; }
        IMetaConfiguration Config { get; }
        IFeatureToggle Feature { get; }
        IPlatformInfo ExecutionContext { get; }
        IDataStore DataStore { get; }
        ISecretsVault Secrets { get; }
        GartaTro.Collector.Telemetry.ITelemetryCollector Telemetry { get; }
    }
}
