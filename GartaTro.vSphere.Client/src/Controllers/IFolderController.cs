/*
 * Returns all folders visible through an open session as typed objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IFolderController
    {
        Task<List<Folder>> GetList(IClientSession session);
    }
}
