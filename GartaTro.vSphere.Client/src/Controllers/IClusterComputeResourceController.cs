/*
 * Returns the clusters visible through an open session as a list of typed cluster objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IClusterComputeResourceController
    {
        Task<List<ClusterComputeResource>> GetList(IClientSession session);
    }
}
