/*
 * Builds the metric ids for each kind of object ahead of a performance query. Host and virtual
 * machine metrics need only the session. Datastore, SCSI LUN, network adapter and virtual disk
 * metrics also take the identifiers of the instances to cover.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Models
{
    public interface IPerfMetricIdModel
    {
        Task<List<PerfMetricId>> GetDatastoreMetrics(IClientSession session, string[] datastoreUuids);
        Task<List<PerfMetricId>> GetHostSystemMetrics(IClientSession session);
        Task<List<PerfMetricId>> GetNetworkAdapterMetrics(IClientSession session, string[] networkAdapterNames);
        Task<List<PerfMetricId>> GetScsiLunMetrics(IClientSession session, string[] scsiLunCanonicalNames);
        Task<List<PerfMetricId>> GetVirtualMachineMetrics(IClientSession session);
        Task<List<PerfMetricId>> GetVirtualDiskMetrics(IClientSession session, string[] virtualDiskInstanceIds);
    }
}
