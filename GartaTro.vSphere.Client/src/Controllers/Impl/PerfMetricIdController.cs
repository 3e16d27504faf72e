/*
 * Lists the performance metric ids that can be queried for hosts, virtual machines, datastores,
 * SCSI LUNs, network adapters and virtual disks. Callers pass these to the query spec controller,
 * whose spec then goes to the entity metric controller. Every method checks its arguments inside
 * an async body and awaits the same lazily created model. Unlike the other controllers here, it
 * passes the IClientSession straight to the model without casting it to ClientSession, so any
 * implementation gets through this layer.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class PerfMetricIdController : IPerfMetricIdController
    {
        /// <summary>
        /// Built from the factory by the first method that reads Value; Lazy's default mode also
        /// stops two threads from creating it at the same time.
        /// </summary>
        private readonly Lazy<IPerfMetricIdModel> _perfMetricIdModel;

        public PerfMetricIdController(IVSphereModelFactory vSphereModelFactory)
        {
            _perfMetricIdModel = new Lazy<IPerfMetricIdModel>(() => vSphereModelFactory.GetPerfMetricIdModel());
        }

        /// <summary>
        /// Get the performance counters available on the host system.
        /// Use these counter names to build a PerfQuerySpec for querying performance data.
        /// </summary>
        /// <param name="session">Session instance</param>
        /// <returns>A list of available counters</returns>
        public async Task<List<PerfMetricId>> GetHostSystemMetrics(IClientSession session)
        {
            // Being async, this throw reaches the caller through the returned task, not at the
            // call.
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // No entity identifier is passed for hosts; the session is the model's only input.
            return await _perfMetricIdModel.Value.GetHostSystemMetrics(session);
        }

        /// <summary>
        /// Get the performance counters available on the specified datastores.
        /// Use these counter names to build a PerfQuerySpec for querying performance data.
        /// </summary>
        /// <param name="session">Session instance</param>
        /// <param name="datastoreUuids">An array of datastore unique UUID</param>
        /// <returns>A list of available counters</returns>
        public async Task<List<PerfMetricId>> GetDatastoreMetrics(IClientSession session, string[] datastoreUuids)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // An empty UUID array passes this check and reaches the model unchanged.
            if (datastoreUuids == null)
                throw new ArgumentNullException(nameof(datastoreUuids));

            return await _perfMetricIdModel.Value.GetDatastoreMetrics(session, datastoreUuids);
        }

        /// <summary>
        /// Get the performance counters available on the specified SCSI LUNs.
        /// Use these counter names to build a PerfQuerySpec for querying performance data.
        /// </summary>
        /// <param name="session">Session instance</param>
        /// <param name="scsiLunCanonicalNames">An array of canonical names for the SCSI LUNs</param>
        /// <returns>A list of available counters</returns>
        public async Task<List<PerfMetricId>> GetScsiLunMetrics(IClientSession session, string[] scsiLunCanonicalNames)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // Same rule as in the datastore case: only a null array of canonical names is refused,
            // and the entries themselves are not checked.
            if (scsiLunCanonicalNames == null)
                throw new ArgumentNullException(nameof(scsiLunCanonicalNames));

            return await _perfMetricIdModel.Value.GetScsiLunMetrics(session, scsiLunCanonicalNames);
        }

        /// <summary>
        /// Get the performance counters available on the specified network adapters.
        /// Use these counter names to build a PerfQuerySpec for querying performance data.
        /// </summary>
        /// <param name="session">Session instance</param>
        /// <param name="networkAdapterNames">An array of network adapter names</param>
        /// <returns>A list of available counters</returns>
        public async Task<List<PerfMetricId>> GetNetworkAdapterMetrics(IClientSession session, string[] networkAdapterNames)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // Adapter names are forwarded without any check for null or blank entries.
            if (networkAdapterNames == null)
                throw new ArgumentNullException(nameof(networkAdapterNames));

            return await _perfMetricIdModel.Value.GetNetworkAdapterMetrics(session, networkAdapterNames);
        }

        /// <summary>
        /// Get the performance counters available on the virtual machine.
        /// Use these counter names to build a PerfQuerySpec for querying performance data.
        /// </summary>
        /// <param name="session">Session instance</param>
        /// <returns>A list of available counters</returns>
        public async Task<List<PerfMetricId>> GetVirtualMachineMetrics(IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // As with hosts, virtual machine counters are requested with the session alone.
            return await _perfMetricIdModel.Value.GetVirtualMachineMetrics(session);
        }

        /// <summary>
        /// Get the performance counters available on the specified virtual disks.
        /// Use these counter names to build a PerfQuerySpec for querying performance data.
        /// </summary>
        /// <param name="session">Session instance</param>
        /// <param name="virtualDiskInstanceIds">An array of virtual disk instance ids</param>
        /// <returns>A list of available counters</returns>
        public async Task<List<PerfMetricId>> GetVirtualDiskMetrics(IClientSession session, string[] virtualDiskInstanceIds)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // Instance ids go through unchanged after the null check; an empty array is allowed.
            if (virtualDiskInstanceIds == null)
                throw new ArgumentNullException(nameof(virtualDiskInstanceIds));

            return await _perfMetricIdModel.Value.GetVirtualDiskMetrics(session, virtualDiskInstanceIds);
        }
    }
}
