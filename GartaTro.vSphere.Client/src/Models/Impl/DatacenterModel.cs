/*
 * Lists datacenters by fetching four properties per datacenter in one query. Each entity is mapped
 * to a Datacenter record with its name, datastore ids, and the ids of its virtual machine and host
 * folders. Results keep the order in which the entities come back.
 */
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class DatacenterModel : IDatacenterModel
    {
        private readonly IManagedEntityModel _managedEntityModel;

        public DatacenterModel(IManagedEntityModel managedEntityModel)
        {
            _managedEntityModel = managedEntityModel;
        }

        public async Task<List<Datacenter>> GetList(ClientSession session)
        {
            var datacenterManagedEntities = await _managedEntityModel.Get(
                session,
                new DatacenterDescriptor(),
                new[] { "datastore", "name", "vmFolder", "hostFolder" },
                true
            );

            var datacenters = new List<Datacenter>();
            foreach (var datacenterManagedEntity in datacenterManagedEntities)
            {
                // Each value is cast directly, so a missing key throws KeyNotFoundException and a
                // value of the wrong type throws InvalidCastException; every reference is reduced
                // to its Value string.
                var datacenter = new Datacenter
                {
                    ManagedObjectId = ((ManagedObjectReference)datacenterManagedEntity["obj"]).Value,
                    Name = datacenterManagedEntity["name"].ToString(),
                    DatastoreManagedObjectIds = ((ManagedObjectReference[])datacenterManagedEntity["datastore"]).Select(reference => reference.Value)
                        .ToList(),
                    VirtualMachinesFolderManagedObjectId = ((ManagedObjectReference)datacenterManagedEntity["vmFolder"]).Value,
                    HostFolderManagedObjectId = ((ManagedObjectReference)datacenterManagedEntity["hostFolder"]).Value
                };
                datacenters.Add(datacenter);
            }
            
            return datacenters;
        }
    }
}
