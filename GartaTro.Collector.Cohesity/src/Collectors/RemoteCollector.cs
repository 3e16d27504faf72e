/*
 * Collects the remote cluster list from /remoteClusters as one Cluster resource under the
 * collector name Remote. The shared GetResource path logs a failed request as a warning and yields
 * a response with a null stream.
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
  public class RemoteCollector : CollectorBase
  {
    public override string Collector => "Remote";

    public RemoteCollector(IConfig config, ILogger logger, ICohesityConnector cohesityConnector) : base(config, logger, cohesityConnector)
    {}

    public override IEnumerable<Task<CollectorResponse>> Collect(ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      yield return GetResource("Cluster", "/remoteClusters", progressParameters, cancellationToken);
    }
  }
}
