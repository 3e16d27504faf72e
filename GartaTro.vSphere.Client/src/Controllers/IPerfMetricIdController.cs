/*
 * Builds the metric identifiers to query for each kind of object. Host and virtual machine metrics
 * need only the session. Datastore, SCSI LUN, network adapter and virtual disk metrics also take
 * identifiers that pick the instances to cover. The resulting lists are what
 * IPerfQuerySpecController.Get takes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IPerfMetricIdController
    {
        Task<List<PerfMetricId>> GetHostSystemMetrics(IClientSession session);
        Task<List<PerfMetricId>> GetDatastoreMetrics(IClientSession session, string[] datastoreUuids);
        Task<List<PerfMetricId>> GetScsiLunMetrics(IClientSession session, string[] scsiLunCanonicalNames);
        Task<List<PerfMetricId>> GetNetworkAdapterMetrics(IClientSession session, string[] networkAdapterNames);
        Task<List<PerfMetricId>> GetVirtualMachineMetrics(IClientSession session);
        Task<List<PerfMetricId>> GetVirtualDiskMetrics(IClientSession session, string[] virtualDiskInstanceIds);
    }
}
