/*
 * The hosts and datastores picked on the vSphere infrastructure screen, and whether the guest VM
 * performance of those hosts is to be captured.
 */
namespace GartaTro.SyvoVel.DomainObjects.Impl
{
    public class VCenterServerFilter : IServerFilter
    {
        public CommunicationProtocol CommunicationProtocol => CommunicationProtocol.ApiMetricService;
        public string VCenterInstanceUuid { get; set; }
        public string[] HostSystemManagedObjectIds { get; set; }
        public string[] DatastoreManagedObjectIds { get; set; }
        public bool CaptureGuestVmPerformance { get; set; }
    }
}
