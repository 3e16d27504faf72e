/*
 * Collects vaults and their bandwidth settings as two resources under the collector name Vaults,
 * one GetResource task each.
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
  public class VaultCollector : CollectorBase
  {
    public override string Collector => "Vaults";

    public VaultCollector(IConfig config, ILogger logger, ICohesityConnector cohesityConnector) : base(config, logger, cohesityConnector)
    {}

    /// <summary>
    /// Each task starts only when enumeration reaches its yield. A failure in one is logged and
    /// returns a null stream, so the other task is still produced.
    /// </summary>
    public override IEnumerable<Task<CollectorResponse>> Collect(ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      yield return GetResource("Vaults", "/vaults", progressParameters, cancellationToken);
      yield return GetResource("BandwidthSettings", "/vaults/bandwidthSettings", progressParameters, cancellationToken);
    }
  }
}
