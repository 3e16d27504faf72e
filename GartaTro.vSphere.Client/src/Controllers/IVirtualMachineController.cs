/*
 * Lists virtual machines for a session: either all of them, or only those with the given managed
 * object ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IVirtualMachineController
    {
        Task<List<VirtualMachine>> GetList(IClientSession session);
        Task<List<VirtualMachine>> GetList(IClientSession session, string[] managedObjectIds);
    }
}
