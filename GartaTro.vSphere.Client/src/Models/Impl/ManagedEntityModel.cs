/*
 * Fetches managed objects of one type from the server and returns each one as a dictionary from
 * property path to value. There are three Get overloads. One gets all objects and leaves the
 * property choice to the spec model. One gets all objects with an explicit property list. One gets
 * explicit object IDs with a property list, and it and the second overload first check the
 * requested names against the descriptor's names and the base entity names. Each overload builds a
 * property filter spec and hands it to the object content model. Each returned object's property
 * set is flattened, and its own reference is optionally added under "obj".
 */
namespace GartaTro.vSphere.Client.Models.Impl;

using Microsoft.Extensions.Logging;
using GartaTro.vSphere.Client.BusinessObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;
using DomainObjects;
using BusinessObjects.Impl;
using Infrastructure;

/// <summary>
/// Implementation of the managed entity model.
/// </summary>
public class ManagedEntityModel : IManagedEntityModel
{
    private readonly IPropertyFilterSpecModel _propertyFilterSpecModel;
    private readonly IObjectContentModel _objectContentModel;
    private readonly ILogger<ManagedEntityModel> _logger;
    /// <summary>
    /// Names every managed entity has whatever its type; built once in the constructor and merged
    /// with each descriptor's names during validation.
    /// </summary>
    private readonly string[] _baseManagedEntityPropertyNames;

    public ManagedEntityModel
    (
        IPropertyFilterSpecModel propertyFilterSpecModel,
        IObjectContentModel objectContentModel,
        ILogger<ManagedEntityModel> logger
    )
    {
        _propertyFilterSpecModel = propertyFilterSpecModel;
        _objectContentModel = objectContentModel;
        _logger = logger;
        // Union drops names that appear in both constant lists, so each base name is kept once.
        _baseManagedEntityPropertyNames = Constants
            .ExtensibleManagedObject
            .ChildPropertyNames
            .Union(Constants.ManagedEntity.ChildPropertyNames)
            .ToArray();
    }

    /// <inheritdoc />
    public async Task<List<Dictionary<string, object>>> Get(IClientSession session, IManagedEntityDescriptor descriptor, bool includeManagedObjectReference = false)
    {
        _logger.LogDebug("Retrieving all {EntityType} managed entities", descriptor.Name);
        
        // No property list is passed here, so the spec model decides which properties come back,
        // and no name validation runs on this path.
        var propertyFilterSpec = await _propertyFilterSpecModel.GetSearchByManagedEntityTypeSpec(session, descriptor.Name, true, true);

        var contentModels = (await _objectContentModel.Get(session, propertyFilterSpec)).ToList();
        _logger.LogDebug("Retrieved {EntityCount} {EntityType} entities", contentModels.Count, descriptor.Name);
        
        return contentModels
            .Select(objectContent =>
            {
                var dictionary = objectContent.FlattenRetrievedPropertySet();
                // Dictionary.Add throws ArgumentException if the flattened set already holds an
                // "obj" key.
                if(includeManagedObjectReference) dictionary.Add("obj", objectContent.obj);

                return dictionary;
            })
            .ToList();
    }

    /// <inheritdoc />
    public async Task<List<Dictionary<string, object>>> Get
    (
        IClientSession session,
        IManagedEntityDescriptor descriptor,
        string[] propertyNamesToList,
        bool includeManagedObjectReference = false
    )
    {
        _logger.LogDebug("Retrieving {EntityType} managed entities with {PropertyCount} properties", 
            descriptor.Name, propertyNamesToList.Length);
        
        // Validation runs before any server call, so a bad property name fails with
        // ArgumentException and no request is sent.
        ValidatePropertyNames(descriptor, propertyNamesToList);

        var propertyFilterSpec = await _propertyFilterSpecModel.GetSearchByManagedEntityTypeSpec
        (
            session, 
            descriptor.Name,
            true, 
            false, 
            propertyNamesToList
        );
        
        var contentModels = (await _objectContentModel.Get(session, propertyFilterSpec)).ToList();
        _logger.LogDebug("Retrieved {EntityCount} {EntityType} entities", contentModels.Count, descriptor.Name);

        return contentModels
            .Select(objectContent =>
            {
                var dictionary = objectContent.FlattenRetrievedPropertySet();
                if(includeManagedObjectReference) dictionary.Add("obj", objectContent.obj);

                return dictionary;
            })
            .ToList();
    }
    
    /// <inheritdoc />
    public async Task<List<Dictionary<string, object>>> Get
    (
        IClientSession session,
        IManagedEntityDescriptor descriptor,
        string[] managedObjectIds,
        string[] propertyNamesToList,
        bool includeManagedObjectReference = false
    )
    {
        if (managedObjectIds == null) throw new ArgumentNullException(nameof(managedObjectIds));
        // An empty ID list is rejected here instead of being sent as a request for no objects.
        if (managedObjectIds.Length == 0) throw new ArgumentException("At least one managed object ID must be provided.", nameof(managedObjectIds));
        
        _logger.LogDebug("Retrieving {EntityCount} specific {EntityType} managed entities with {PropertyCount} properties", 
            managedObjectIds.Length, descriptor.Name, propertyNamesToList.Length);
        
        ValidatePropertyNames(descriptor, propertyNamesToList);
        
        // Every ID becomes a reference typed with the descriptor name, so all IDs in one call are
        // treated as objects of that single type.
        var managedObjectReferences = managedObjectIds.Select(id => new ManagedObjectReference { type = descriptor.Name, Value = id });
        // This spec builder is called synchronously, and it searches the given references instead
        // of searching by type as the other overloads do.
        var propertyFilterSpec = _propertyFilterSpecModel.GetSearchByManagedObjectReferencesSpec
        (
            managedObjectReferences, 
            false, 
            propertyNamesToList
        );
        
        var contentModels = (await _objectContentModel.Get(session, propertyFilterSpec)).ToList();
        _logger.LogDebug("Retrieved {EntityCount} {EntityType} entities", contentModels.Count, descriptor.Name);

        return contentModels
            .Select(objectContent =>
            {
                var dictionary = objectContent.FlattenRetrievedPropertySet();
                
                if(includeManagedObjectReference) dictionary.Add("obj", objectContent.obj);

                return dictionary;
            })
            .ToList();
    }
    
    /// <summary>
    /// Validates the provided property names against the known property names for a given managed entity descriptor.
    /// Ensures that all provided property names are recognized to maintain data integrity and prevent runtime errors.
    /// </summary>
    /// <param name="descriptor">The managed entity descriptor providing the list of known property names.</param>
    /// <param name="propertyNamesToList">The property names that need validation.</param>
    private void ValidatePropertyNames(IManagedEntityDescriptor descriptor, string[] propertyNamesToList)
    {
        // Known names are the descriptor's names plus the base entity names, and they are
        // recomputed on every call.
        var knownPropertyNames = descriptor.ChildPropertyNames.Union(_baseManagedEntityPropertyNames).ToArray();
        
        // A requested name passes if it starts with any known name, ignoring case under the
        // current culture. With "config" known, "config.network" and "CONFIG" pass while "cfg"
        // fails. All unknown names are gathered, so one exception lists them together.
        var unknownPropertyNames = propertyNamesToList.Where(propertyName =>
            Array.Find
            (
                knownPropertyNames,
                knownProperty => propertyName.StartsWith(knownProperty, StringComparison.CurrentCultureIgnoreCase)
            ) == null).ToList();

        if (unknownPropertyNames.Any())
        {
            throw new ArgumentException($"Unknown property names for type '{descriptor.Name}': {string.Join(", ", unknownPropertyNames)}");
        }
    }
}
