/*
 * Loads hosts for any IClientSession: either all of them, or only the listed managed object ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Models
{
    public interface IHostSystemModel
    {
        Task<List<HostSystem>> GetList(IClientSession session);
        Task<List<HostSystem>> GetList(IClientSession session, string[] managedObjectIds);
    }
}
