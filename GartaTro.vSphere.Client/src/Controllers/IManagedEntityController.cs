/*
 * Returns raw property sets for each kind of managed entity instead of typed objects. Each result
 * holds one dictionary per object, keyed by property name. Each method covers the one entity type
 * it names and needs a logged-in session.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IManagedEntityController
    {
        Task<List<Dictionary<string, object>>> GetComputeResources(IClientSession session);
        Task<List<Dictionary<string, object>>> GetDatacenters(IClientSession session);
        Task<List<Dictionary<string, object>>> GetDatastores(IClientSession session);
        Task<List<Dictionary<string, object>>> GetDistributedVirtualSwitches(IClientSession session);
        Task<List<Dictionary<string, object>>> GetFolders(IClientSession session);
        Task<List<Dictionary<string, object>>> GetHostSystems(IClientSession session);
        Task<List<Dictionary<string, object>>> GetNetworks(IClientSession session);
        Task<List<Dictionary<string, object>>> GetResourcePools(IClientSession session);
        Task<List<Dictionary<string, object>>> GetVirtualMachines(IClientSession session);
    }
}
