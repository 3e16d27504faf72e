/*
 * Defines the audit-log collector: under the name "AuditLogs", its Collect iterator hands a single
 * request for the cluster audit log to the shared GetResource helper in the base class.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Cohesity.Configurations;
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Cohesity.Models;
using GartaTro.Collector.Cohesity.Utilities.Logging;
using GartaTro.Collector.Cohesity.Utilities.Progress;

namespace GartaTro.Collector.Cohesity.Collectors {
    public class AuditLogsCollector : CollectorBase {

        public AuditLogsCollector(IConfig config, ILogger logger, ICohesityConnector cohesityConnector) 
            : base(config, logger, cohesityConnector) { }

        public override string Collector => "AuditLogs";

        public override IEnumerable<Task<CollectorResponse>> Collect(ProgressParameters progressParameters, CancellationToken cancellationToken) {
            // Because Collect is an iterator, GetResource runs only when the caller advances the
            // enumeration, not when Collect is called.
            yield return GetResource("Cluster", "/auditLogs/cluster", progressParameters, cancellationToken);
        }
    }
}
