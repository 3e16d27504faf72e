/*
 * Builds property-collector filter specs used for inventory lookups.
 * GetSearchByManagedEntityTypeSpec first creates a server-side container view of one entity type
 * under the root folder. It then returns a filter that starts at that view and follows its "view"
 * property to reach the entities in it. GetSearchByManagedObjectReferencesSpec makes no server
 * call. It checks that the given references are non-empty and share one type, then lists each
 * reference directly as an object to read. In both methods, allProperties controls whether the
 * "all" flag is sent; when it is not sent, the property names in pathSet select what is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;
using GartaTro.vSphere.Client.Models;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;

namespace GartaTro.vSphere.Client.Models.Impl;

/// <summary>
/// Model responsible for creating property filter specifications for vSphere API calls.
/// </summary>
public class PropertyFilterSpecModel : IPropertyFilterSpecModel
{
    private readonly IClientSessionModel _clientSessionModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="PropertyFilterSpecModel" /> class.
    /// </summary>
    /// <param name="clientSessionModel">The client session model for accessing vSphere services.</param>
    public PropertyFilterSpecModel(IClientSessionModel clientSessionModel)
    {
        _clientSessionModel = clientSessionModel;
    }
        
    /// <summary>
    /// Creates a property filter specification for retrieving managed entities of the specified type.
    /// </summary>
    /// <param name="clientSession">The client session for vSphere API access.</param>
    /// <param name="managedEntityType">The vSphere managed entity type (e.g., "VirtualMachine", "HostSystem").</param>
    /// <param name="recursive">Whether to recursively search child containers. Default is true.</param>
    /// <param name="allProperties">Whether to retrieve all properties or specific properties. Default is true.</param>
    /// <param name="propertyNamesToList">Optional list of specific property names to retrieve when allProperties is false.</param>
    /// <returns>A property filter specification configured for the specified managed entity type.</returns>
    public async Task<PropertyFilterSpec> GetSearchByManagedEntityTypeSpec(
        IClientSession clientSession,
        string managedEntityType,
        bool recursive = true,
        bool allProperties = true,
        string[] propertyNamesToList = null)
    {
        // The service content provides the view manager and root folder that the container view is
        // created from.
        var serviceContent = _clientSessionModel.GetServiceContent(clientSession);
        var vimPort = _clientSessionModel.GetVimPort(clientSession);

        // A new container view is created on the server on every call. With recursive set to
        // false, only direct children of the root folder are included.
        var createContainerViewResponse = await vimPort.CreateContainerViewAsync(new CreateContainerViewRequest()
        {
            _this = serviceContent.viewManager,
            container = serviceContent.rootFolder,
            type = new[] { managedEntityType },
            recursive = recursive
        });

        return new PropertyFilterSpec()
        {
            propSet = new PropertySpec[]
            {
                new PropertySpec()
                {
                    // all is always true, but allSpecified is set to allProperties. When
                    // allProperties is false, the flag is not serialized, and only the names in
                    // pathSet are read. For example, allProperties=false with {"name"} reads just
                    // the name.
                    all = true,
                    allSpecified = allProperties,
                    type = managedEntityType,
                    pathSet = propertyNamesToList
                }
            },
            objectSet = new ObjectSpec[]
            {
                new ObjectSpec()
                {
                    // The filter starts at the newly created view object.
                    obj = createContainerViewResponse.returnval,
                    skip = false,
                    selectSet = new SelectionSpec[]
                    {
                        new TraversalSpec()
                        {
                            // The traversal follows the ContainerView's "view" property, which
                            // lists the entities the view contains. Because propSet names only
                            // managedEntityType, properties are collected for those entities.
                            name = "view",
                            path = "view",
                            skip = false,
                            type = "ContainerView"
                        }
                    }
                }
            }
        };
    }

    /// <summary>
    /// Creates a property filter specification for retrieving specific managed objects by their references.
    /// </summary>
    /// <param name="managedObjectReferences">The list of managed object references to retrieve.</param>
    /// <param name="allProperties">Whether to retrieve all properties or specific properties. Default is false.</param>
    /// <param name="propertyNamesToList">List of specific property names to retrieve when allProperties is false.</param>
    /// <returns>A property filter specification configured for the specified managed object references.</returns>
    /// <exception cref="ArgumentNullException">Thrown when managedObjectReferences is null.</exception>
    /// <exception cref="ArgumentException">Thrown when no ManagedObjectReference instances are provided or when all references have a null Type.</exception>
    public PropertyFilterSpec GetSearchByManagedObjectReferencesSpec(
        IEnumerable<ManagedObjectReference> managedObjectReferences,
        bool allProperties = false,
        string[] propertyNamesToList = null)
    {
        // Checks run in this order: null input, empty input, no typed reference, several types,
        // then missing property names.
        if (managedObjectReferences == null)
            throw new ArgumentNullException(nameof(managedObjectReferences));

        // Materialized once so that the input is enumerated only a single time across the checks
        // and the objectSet below.
        var managedObjectReferenceList = managedObjectReferences.ToList();
        if (managedObjectReferenceList.Count == 0)
            throw new ArgumentException("At least one ManagedObjectReference must be provided.", nameof(managedObjectReferences));

        // References with a null type are ignored when counting types. For example, types
        // {"VirtualMachine", null, "VirtualMachine"} reduce to one type and pass the check.
        var uniqueTypes = managedObjectReferenceList
            .Where(managedObjectReference => managedObjectReference.type != null)
            .Select(managedObjectReference => managedObjectReference.type)
            .Distinct()
            .ToList();

        if (uniqueTypes.Count == 0)
            throw new ArgumentException("All ManagedObjectReferences have a null type. At least one must have a non-null type.", nameof(managedObjectReferences));

        if (uniqueTypes.Count > 1)
            throw new ArgumentException(
                "More than one ManagedObjectReference type being requested, but only one type is supported per request.",
                nameof(managedObjectReferences));

        // When allProperties is true, property names are optional, and any that are given are
        // still passed as pathSet.
        if (allProperties == false)
        {
            if (propertyNamesToList == null || propertyNamesToList.Length == 0)
                throw new ArgumentException("propertyNamesToList must be provided when allProperties=false.", nameof(propertyNamesToList));
        }

        // Exactly one distinct type remains at this point, so First cannot fail.
        var managedEntityType = uniqueTypes.First();

        return new PropertyFilterSpec()
        {
            propSet = new[]
            {
                new PropertySpec()
                {
                    // One PropertySpec covers every reference. Each reference becomes its own
                    // ObjectSpec with no traversal, so only the listed objects are read.
                    type = managedEntityType,
                    all = true,
                    allSpecified = allProperties,
                    pathSet = propertyNamesToList
                }
            },
            objectSet = managedObjectReferenceList.Select(managedObjectReference => new ObjectSpec()
            {
                obj = managedObjectReference,
                skip = false
            }).ToArray()
        };
    }
}
