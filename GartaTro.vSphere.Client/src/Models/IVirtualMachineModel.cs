/*
 * Loads virtual machines for a concrete ClientSession: either all of them, or only those with the
 * given managed object ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Models
{
    public interface IVirtualMachineModel
    {
        Task<List<VirtualMachine>> GetList(ClientSession session);
        Task<List<VirtualMachine>> GetList(ClientSession session, string[] managedObjectIds);
    }
}
