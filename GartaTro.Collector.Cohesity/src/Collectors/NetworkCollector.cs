/*
 * Collects four network resources: hosts, interfaces, VLANs and external client subnets. Each is
 * fetched by its own GetResource task under the collector name Network.
 */
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Cohesity.Utilities.Progress;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Cohesity.Collectors
{
  public class NetworkCollector : CollectorBase
  {
    public override string Collector => "Network";

    public NetworkCollector(IConfig config, ILogger logger, ICohesityConnector cohesityConnector) : base(config, logger, cohesityConnector)
    {}

    /// <summary>
    /// This is an iterator, so each request starts only when the caller enumerates to it, and each
    /// one advances progress once.
    /// </summary>
    public override IEnumerable<Task<CollectorResponse>> Collect(ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      yield return GetResource("Hosts", "/network/hosts", progressParameters, cancellationToken);
      yield return GetResource("Interface", "/interface", progressParameters, cancellationToken);
      yield return GetResource("Vlans", "/vlans", progressParameters, cancellationToken);
      yield return GetResource("ExternalClientSubnets", "/externalClientSubnets", progressParameters, cancellationToken);
    }
  }
}
