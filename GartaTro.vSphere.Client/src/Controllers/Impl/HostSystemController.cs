/*
 * Lists host systems through a host system model that the factory builds lazily, either for every
 * host or for the given managed object ids. Validation runs synchronously before the model's task
 * is returned.
 */
using System;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.Models;
using System.Collections.Generic;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class HostSystemController : IHostSystemController
    {
        private readonly Lazy<IHostSystemModel> _model;

        public HostSystemController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IHostSystemModel>(() => vSphereModelFactory.GetHostSystemModel());
        }
        public Task<List<HostSystem>> GetList(IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            return _model.Value.GetList((ClientSession)session);
        }

        /// <summary>
        /// An empty id array is not rejected here. A null one is, and this check runs before the
        /// session cast that could fail.
        /// </summary>
        public Task<List<HostSystem>> GetList(IClientSession session, string[] managedObjectIds)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (managedObjectIds == null)
                throw new ArgumentNullException(nameof(managedObjectIds));

            return _model.Value.GetList((ClientSession)session, managedObjectIds);
        }
    }
}
