/*
 * Lists datastores for a session: either all of them, or only those matching the given managed
 * object ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IDatastoreController
    {
        Task<List<Datastore>> GetList(IClientSession session);
        Task<List<Datastore>> GetList(IClientSession session, string[] managedObjectIds);
    }
}
