/*
 * Loads datastores for a concrete ClientSession: all of them, or only those whose managed object
 * ids are given.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Models
{
    public interface IDatastoreModel
    {
        Task<List<Datastore>> GetList(ClientSession session);
        Task<List<Datastore>> GetList(ClientSession session, string[] managedObjectIds);
    }
}
