/*
 * Lists compute resources with their name and host ids, either all of them or only those with the
 * given managed object ids. Both overloads ask the entity model for the same two properties and
 * pass the resulting dictionaries through one shared mapping.
 */
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Infrastructure;
using GartaTro.vSphere.Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class ComputeResourceModel : IComputeResourceModel
    {
        private readonly IManagedEntityModel _managedEntityModel;
        private readonly ILogger<ComputeResourceModel> _logger;

        public ComputeResourceModel(IManagedEntityModel managedEntityModel, ILogger<ComputeResourceModel> logger)
        {
            _managedEntityModel = managedEntityModel;
            _logger = logger;
        }

        public async Task<List<ComputeResource>> GetList(ClientSession session)
        {
            _logger.LogInformation("Starting compute resource data retrieval");
            var computeResourceManagedEntities = await _managedEntityModel.Get(session, new ComputeResourceDescriptor(), new[] { "name", "host" }, true);
            _logger.LogInformation("Retrieved {ComputeResourceCount} compute resource entities from vSphere", computeResourceManagedEntities.Count);

            return Translate(computeResourceManagedEntities);
        }

        public async Task<List<ComputeResource>> GetList(ClientSession session, string[] managedObjectIds)
        {
            // A null id array throws before anything is logged or sent to the server; an empty
            // array is passed on as it is.
            if (managedObjectIds == null)
            {
                throw new ArgumentNullException(nameof(managedObjectIds));
            }
            _logger.LogInformation("Starting compute resource data retrieval for {ComputeResourceCount} specific resources", managedObjectIds.Length);
            var computeResourceManagedEntities = await _managedEntityModel.Get(session, new ComputeResourceDescriptor(), managedObjectIds, new[] { "name", "host" }, true);
            _logger.LogInformation("Retrieved {ComputeResourceCount} compute resource entities from vSphere", computeResourceManagedEntities.Count);

            return Translate(computeResourceManagedEntities);
        }

        /// <summary>
        /// Each entity dictionary must hold "obj", "name" and "host" with matching value types, or
        /// the cast or lookup throws; "obj" is not in the requested list but supplies the entity's
        /// own reference. Each reference is reduced to its Value string.
        /// </summary>
        private static List<ComputeResource> Translate(List<Dictionary<string, object>> computeResourceManagedEntities)
        {
            return computeResourceManagedEntities
                .Select(entity => new ComputeResource
                {
                    ManagedObjectId = ((ManagedObjectReference)entity["obj"]).Value,
                    Name = entity["name"].ToString(),
                    HostSystemManagedObjectIds = ((ManagedObjectReference[])entity["host"]).Select((reference => reference.Value)).ToList()
                })
                .ToList();
        }
    }
}
