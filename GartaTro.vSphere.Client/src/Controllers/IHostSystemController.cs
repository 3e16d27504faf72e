/*
 * Lists hosts for a session: either all of them, or only those whose managed object ids are
 * passed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IHostSystemController
    {
        Task<List<HostSystem>> GetList(IClientSession session);
        Task<List<HostSystem>> GetList(IClientSession session, string[] managedObjectIds);
    }
}
