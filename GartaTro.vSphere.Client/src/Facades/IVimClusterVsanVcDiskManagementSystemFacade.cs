/*
 * Queries the vSAN-managed disks of one host, given its id, through a vSAN health port.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.vSan.Proxy;

namespace GartaTro.vSphere.Client.Facades
{
    public interface IVimClusterVsanVcDiskManagementSystemFacade
    {
        Task<VimVsanHostVsanManagedDisksInfo> QueryVsanManagedDisks(VsanhealthPortType vSanHealthPortType, string hostSystemId);
    }
}
