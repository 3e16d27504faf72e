/*
 * Builds a vSAN performance query spec for one node inside a cluster. The entity is a
 * ComputeResource reference carrying the cluster id, and the entity reference id prefixes the node
 * UUID; for example, "abc" becomes "host-domclient:abc". Labels come from a counter descriptor
 * created once per model instance. Null times pass through unchanged and are later sent as
 * unspecified.
 */
using System;
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class VsanPerfQuerySpecModel : IVsanPerfQuerySpecModel
    {
        private readonly VsanPerformanceCounterDescriptor _vsanPerformanceCounterDescriptor;

        public VsanPerfQuerySpecModel()
        {
            _vsanPerformanceCounterDescriptor = new VsanPerformanceCounterDescriptor();
        }

        public IVsanPerfQuerySpec Get(string clusterManagedObjectId, string vsanNodeUuid, DateTime? startTime = null, DateTime? endTime = null)
        {
            var vsanPerfQuerySpec = new VsanPerfQuerySpec()
            {
                Entity = new ManagedObjectReference()
                {
                    Type = "ComputeResource",
                    Value = clusterManagedObjectId
                },
                EntityReferenceId = $"host-domclient:{vsanNodeUuid}",
                StartTime = startTime,
                EndTime = endTime,
                Labels = _vsanPerformanceCounterDescriptor.Counters
            };

            return vsanPerfQuerySpec;
        }
    }
}
