/*
 * Builds property filter specs for object content queries in one of two ways. The first searches
 * by entity type; it is async because it needs the session, and by default it is recursive and
 * requests all properties. The second looks up the given references and by default requests only
 * the named properties.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;

namespace GartaTro.vSphere.Client.Models
{
    public interface IPropertyFilterSpecModel
    {
        Task<PropertyFilterSpec> GetSearchByManagedEntityTypeSpec(IClientSession clientSession, string managedEntityType, bool recursive = true, bool allProperties = true, string[] propertyNamesToList = default);
        PropertyFilterSpec GetSearchByManagedObjectReferencesSpec(IEnumerable<ManagedObjectReference> managedObjectReferences, bool allProperties = false, string[] propertyNamesToList = default);
    }
}
