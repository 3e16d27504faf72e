/*
 * Gathers VM data in three tiers of ids. The paginated VM list gives VM ids, which drive the
 * snapshot list, detail and missed-snapshot calls for each VM. The snapshot records then give
 * snapshot ids for the snapshot detail and storage stats calls, and the VM detail records give
 * virtual disk ids for the disk calls. The snapshot mount list is global and needs no ids. Every
 * step is awaited in turn, and all eight lists go into the response.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Rubrik.Configurations;
using GartaTro.Collector.Rubrik.Models;
using GartaTro.Collector.Rubrik.Utilities.Logging;
using GartaTro.Collector.Rubrik.Utilities.Progress;
using GartaTro.Collector.Rubrik.Utilities;
using Newtonsoft.Json.Linq;
using static GartaTro.Collector.Rubrik.Collectors.RubrikResourceType;

namespace GartaTro.Collector.Rubrik.Collectors.EvteTo
{
    /// <summary>
    /// Collects EvteTo VMs and data derived from them. Step order matters: snapshot details and
    /// storage stats need the snapshot list, and virtual disks need the VM detail records.
    /// </summary>
    public class VmCollector : CollectorBase<VmResponse>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VmCollector" /> class.
        /// </summary>
        /// <param name="config">The configuration settings.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="rubrikConnector">The client connector.</param>
        public VmCollector(IConfig config, ILogger logger, IRubrikConnector rubrikConnector) : base(config, logger, rubrikConnector)
        {
        }

        public override ResourceType ResourceType => RubrikResourceType.VirtualMachines;

        public override async Task<VmResponse> InvokeAsync(ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var vmResponse = await GetPaginatedResourceListAsync("/evteto/vm", progressParameters, cancellationToken, "/api/v1");
            var ids = GetIdsForResource(vmResponse);

            // This snapshot list is the source for the two calls at the snapshot detail and
            // storage stats steps, so it must be fetched before them.
            var snapshotResponse = await GetPaginatedResourceListAsync(ids, "/evteto/vm/{id}/snapshot", progressParameters, cancellationToken, "/api/v1");
            var virtualMachineSnapshotMounts = await GetPaginatedResourceListAsync("/evteto/vm/snapshot/mount", progressParameters, cancellationToken, "/api/v1");
            // The VM detail records must come before GetVirtualDisk, because that step reads the
            // virtualDiskIds arrays from these records rather than from the summary list.
            var virtualMachinesDetail = await GetResourceListAsync(ids, "/evteto/vm/{id}", progressParameters, cancellationToken, "/api/v1");
            // Passes the snapshot records, not the VM records, so the ids GetSnapshot extracts are
            // snapshot ids.
            var virtualMachineSnapshotsDetail = await GetSnapshot(snapshotResponse, progressParameters, cancellationToken);
            var virtualMachineMissedSnapshots = await GetPaginatedResourceListAsync(ids, "/evteto/vm/{id}/missed_snapshot", progressParameters, cancellationToken, "/api/v1");
            // Storage stats are derived from the same snapshot list, through a helper of the base
            // class.
            var virtualMachineSnapshotStorageStats = await GetSnapshotStorageStats(snapshotResponse, progressParameters, cancellationToken);
            var virtualMachineVirtualDisks = await GetVirtualDisk(virtualMachinesDetail, progressParameters, cancellationToken);
            return new VmResponse
            {
                VirtualMachinesSummary = vmResponse,
                VirtualMachineSnapshotsSummary = snapshotResponse,
                VirtualMachineSnapshotMounts = virtualMachineSnapshotMounts,
                VirtualMachinesDetail = virtualMachinesDetail,
                VirtualMachineSnapshotsDetail = virtualMachineSnapshotsDetail,
                VirtualMachineMissedSnapshots = virtualMachineMissedSnapshots,
                VirtualMachineSnapshotStorageStats = virtualMachineSnapshotStorageStats,
                VirtualMachineVirtualDisks = virtualMachineVirtualDisks,
            };
        }

        private IEnumerable<string> GetVirtualDIskIdsForResource(List<Newtonsoft.Json.Linq.JObject> rawData)
        {
            // Flattens each detail record's "virtualDiskIds" array into one sequence of strings.
            // For example, records with [a, b] and [c] yield a, b, c, and an id listed in two
            // records appears twice. The query is lazy and runs only when GetResourceListAsync
            // enumerates it. A record without that property gives a null array, and enumeration
            // then throws.
            return rawData.SelectMany(id => id.Value<Newtonsoft.Json.Linq.JArray>("virtualDiskIds").Select(x => x.Value<string>()));
        }

        /// <summary>
        /// Despite the parameter name, InvokeAsync passes the snapshot list here.
        /// </summary>
        private async Task<List<Newtonsoft.Json.Linq.JObject>> GetSnapshot(List<Newtonsoft.Json.Linq.JObject> vmResponse, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var resourceIds = GetIdsForResource(vmResponse);

            // Uses the non-paginated helper, so each snapshot id yields one detail record request.
            return await GetResourceListAsync(resourceIds, "/evteto/vm/snapshot/{id}", progressParameters, cancellationToken, "/api/v1");
        }

        private async Task<List<Newtonsoft.Json.Linq.JObject>> GetVirtualDisk(List<Newtonsoft.Json.Linq.JObject> virtualMachinesDetail, ProgressParameters progressParameters, CancellationToken cancellationToken)
        {
            var resourceIds = GetVirtualDIskIdsForResource(virtualMachinesDetail);
            // Fetches each virtual disk's record by the ids flattened from the VM details; if no
            // VM lists any disks, the id sequence is empty.
            return await GetResourceListAsync(resourceIds, "/evteto/vm/virtual_disk/{id}", progressParameters, cancellationToken, "/api/v1");
        }
    }
}
