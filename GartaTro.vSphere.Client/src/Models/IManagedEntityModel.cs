/*
 * Fetches raw property sets, one dictionary per object, for the entity type that a descriptor
 * names. The overloads narrow the request step by step: all objects, then a chosen subset of
 * properties, then both that subset and specific managed object ids. Setting
 * includeManagedObjectReference also asks for each object's reference.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.BusinessObjects;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Models
{
    public interface IManagedEntityModel
    {
        Task<List<Dictionary<string, object>>> Get(IClientSession session, IManagedEntityDescriptor descriptor, bool includeManagedObjectReference = false);
        Task<List<Dictionary<string, object>>> Get(IClientSession session, IManagedEntityDescriptor descriptor, string[] propertyNamesToList, bool includeManagedObjectReference = false);
        Task<List<Dictionary<string, object>>> Get(IClientSession session, IManagedEntityDescriptor descriptor, string[] managedObjectIds, string[] propertyNamesToList, bool includeManagedObjectReference = false);
    }
}
