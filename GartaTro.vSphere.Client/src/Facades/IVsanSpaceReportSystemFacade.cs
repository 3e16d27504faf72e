/*
 * Reads vSAN space usage for one cluster id through a vSAN health port.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.vSan.Proxy;

namespace GartaTro.vSphere.Client.Facades
{
    public interface IVsanSpaceReportSystemFacade
    {
        Task<VsanSpaceUsage> GetVsanSpaceUsage(VsanhealthPortType vSanHealthPortType, string clusterId);
    }
}
