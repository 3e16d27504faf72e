/*
 * Builds a Datastore record from the properties read for one datastore.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;

namespace GartaTro.vSphere.Client.Translators
{
    public interface IDatastoreTranslator
    {
        Datastore Translate(DatastoreSummary datastoreSummary, DatastoreInfo datastoreInfo, ManagedObjectReference[] datastoreVirtualMachineList, DatastoreHostMount[] datastoreHostMounts);
    }
}
