/*
 * Returns every datacenter visible through an open session as a typed object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IDatacenterController
    {
        Task<List<Datacenter>> GetList(IClientSession session);
    }
}
