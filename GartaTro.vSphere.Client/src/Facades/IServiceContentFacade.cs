/*
 * Fetches the root service content through a connected service port.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Facades
{
    public interface IServiceContentFacade
    {
        Task<ServiceContent> Get(VimPortType vimPort);
    }
}
