/*
 * Returns compute resources from a lazily created model, either all of them or only those with the
 * given managed object ids. Both overloads check their arguments synchronously and return the
 * model's task as it is.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class ComputeResourceController : IComputeResourceController
    {
        private readonly Lazy<IComputeResourceModel> _model;

        public ComputeResourceController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IComputeResourceModel>(() => vSphereModelFactory.GetComputeResourceModel());
        }

        public Task<List<ComputeResource>> GetList(IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // A session of another IClientSession type fails this cast with InvalidCastException.
            return _model.Value.GetList((ClientSession)session);
        }

        /// <summary>
        /// Only a null id array is rejected; an empty array reaches the model unchanged.
        /// </summary>
        public Task<List<ComputeResource>> GetList(IClientSession session, string[] managedObjectIds)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (managedObjectIds == null)
                throw new ArgumentNullException(nameof(managedObjectIds));

            return _model.Value.GetList((ClientSession)session, managedObjectIds);
        }
    }
}
