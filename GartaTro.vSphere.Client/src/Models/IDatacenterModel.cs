/*
 * Loads all datacenters for a concrete ClientSession as typed objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Models
{
    public interface IDatacenterModel
    {
        Task<List<Datacenter>> GetList(ClientSession session);
    }
}
