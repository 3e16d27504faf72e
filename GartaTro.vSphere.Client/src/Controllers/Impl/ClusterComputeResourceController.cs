/*
 * Checks the session and asks the cluster compute resource model, created lazily from the factory,
 * for the full list of clusters.
 */
using System;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Models;
using System.Collections.Generic;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class ClusterComputeResourceController : IClusterComputeResourceController
    {
        private readonly Lazy<IClusterComputeResourceModel> _model;

        public ClusterComputeResourceController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IClusterComputeResourceModel>(() => vSphereModelFactory.GetClusterComputeResourceModel());
        }
        /// <summary>
        /// Not async, so a null session throws at the call itself, and a session that is not a
        /// ClientSession makes the cast throw InvalidCastException; the model's task is returned
        /// without awaiting.
        /// </summary>
        public Task<List<ClusterComputeResource>> GetList(IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            return _model.Value.GetList((ClientSession)session);
        }
    }
}
