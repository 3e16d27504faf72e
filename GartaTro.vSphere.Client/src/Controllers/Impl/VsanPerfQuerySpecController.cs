/*
 * Builds a storage cluster performance query spec from a cluster managed object id, a node UUID
 * and an optional time window, with no session and no await.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Models;
using System;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class VsanPerfQuerySpecController : IVsanPerfQuerySpecController
    {
        private readonly Lazy<IVsanPerfQuerySpecModel> _model;

        public VsanPerfQuerySpecController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IVsanPerfQuerySpecModel>(() => vSphereModelFactory.GetVsanPerfQuerySpecModel());
        }

        public IVsanPerfQuerySpec Get(string clusterManagedObjectId,
            string vsanNodeUuid,
            DateTime? startTime = null,
            DateTime? endTime = null)
        {
            // IsNullOrEmpty lets whitespace-only ids through; both null and empty ids give
            // ArgumentNullException.
            if (string.IsNullOrEmpty(clusterManagedObjectId))
                throw new ArgumentNullException(nameof(clusterManagedObjectId));

            if (string.IsNullOrEmpty(vsanNodeUuid))
                throw new ArgumentNullException(nameof(vsanNodeUuid));

            // Null start or end times are handed to the model unchanged.
            return _model.Value.Get(clusterManagedObjectId, vsanNodeUuid, startTime, endTime);
        }
    }
}
