/*
 * Reads every folder together with its child entities. Each one is copied into a Folder that holds
 * its own ID and the type and value of every child reference. The request asks the managed entity
 * model to add each object's own reference under the "obj" key, and that reference supplies the
 * folder ID.
 */
namespace GartaTro.vSphere.Client.Models.Impl;

using GartaTro.vSphere.Client.BusinessObjects.Impl;
using DomainObjects;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects.Impl;

 /// <summary>
 /// Implementation of <see cref="IFolderModel"/>
 /// </summary>
public class FolderModel : IFolderModel
{
    private readonly IManagedEntityModel _managedEntityModel;

    public FolderModel(IManagedEntityModel managedEntityModel)
    {
        _managedEntityModel = managedEntityModel;
    }

    /// <inheritdoc />
    public async Task<List<Folder>> GetList(ClientSession session)
    {
        // Passing true is what puts the "obj" key into each dictionary; without it the first cast
        // below would throw KeyNotFoundException.
        var managedEntities = await _managedEntityModel.Get(session, new FolderDescriptor(), [ "childEntity" ], true);

        var folders = new List<Folder>();
        foreach (var managedEntity in managedEntities)
        {
            // Proxy references are mapped one to one onto the domain reference type, so a folder
            // with two children yields a two-item list in the server's order.
            var folder = new Folder
            {
                ManagedObjectId = ((Proxy.ManagedObjectReference)managedEntity["obj"]).Value,
                ChildManagedObjectReferences = ((Proxy.ManagedObjectReference[])managedEntity["childEntity"]).Select
                (
                    reference => new DomainObjects.ManagedObjectReference 
                    {
                        Type = reference.type, 
                        Value = reference.Value
                    }
                ).ToList()
            };
            
            folders.Add(folder);
        }

        return folders;
    }
}
