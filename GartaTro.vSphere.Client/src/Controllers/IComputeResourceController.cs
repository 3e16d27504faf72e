/*
 * Lists compute resources for a session: either all of them, or only those whose managed object
 * ids are given.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IComputeResourceController
    {
        Task<List<ComputeResource>> GetList(IClientSession session);
        Task<List<ComputeResource>> GetList(IClientSession session, string[] managedObjectIds);
    }
}
