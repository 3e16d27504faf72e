/*
 * Gathers protection jobs, runs, policies and sources, then builds an objects summary from the
 * source ids in the sources response. The summary task awaits the sources task and queries
 * /protectionObjects/summary once per id through GetResourceByGroups. The order of the last two
 * yields ties the release of the sources to the completion of the summary.
 */
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Cohesity.Exceptions;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Cohesity.Utilities.Progress;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Cohesity.Collectors
{
  public class ProtectionCollector : CollectorBase
  {
    public override string Collector => "Protection";

    public ProtectionCollector(IConfig config, ILogger logger, ICohesityConnector cohesityConnector) : base(config, logger, cohesityConnector)
  {}

    public override IEnumerable<Task<CollectorResponse>> Collect(ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      yield return GetResource("Jobs", "/protectionJobs", progressParameters, cancellationToken);
      yield return GetResource("Runs", "/protectionRuns", progressParameters, cancellationToken);
      yield return GetResource("Policies", "/protectionPolicies", progressParameters, cancellationToken);

      // Sources are fetched once, and both the summary and the yield below depend on this single
      // task.
      var protectionSourcesTask = GetResource("Sources", "/protectionSources", progressParameters, cancellationToken);
      var objectsSummaryTask = GetProtectionObjectsSummary(protectionSourcesTask, progressParameters, cancellationToken);

      // The sources are handed on only after the summary has read its ids from their stream (and
      // rewound it), since whoever stores the sources reads the stream to its end and disposes it.
      yield return objectsSummaryTask.ContinueWith(t => protectionSourcesTask.Result);
      // The merged summary is yielded last, as its own ObjectsSummary response.
      yield return objectsSummaryTask;
    }

    private Task<CollectorResponse> GetProtectionObjectsSummary(Task<CollectorResponse> protectionSourcesResponseTask, ProgressParameters progressParameters, CancellationToken cancellationToken)
    {
      async Task<IEnumerable<string>> getGroups()
      {
        CollectorResponse protectionSources = await protectionSourcesResponseTask;
        // Each top-level object's protectionSource.id becomes one group. For example,
        // [{"protectionSource":{"id":"5"}}] yields the single group "5".
        return protectionSources.Stream.ToJObjectEnumerable().Select((o) => o.GetValue("protectionSource")).Select((id) => id.Value<string>("id"));
      }

      return GetResourceByGroups("ObjectsSummary", "/protectionObjects/summary", getGroups, "protectionSourceId", progressParameters, cancellationToken);
    }
  }
}
