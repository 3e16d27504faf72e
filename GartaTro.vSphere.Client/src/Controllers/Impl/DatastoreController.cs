/*
 * Fetches datastores from a lazily built datastore model, either all at once or filtered by
 * managed object ids, after checking the arguments and before any task is created.
 */
using GartaTro.vSphere.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DomainObjects = GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class DatastoreController : IDatastoreController
    {
        private readonly Lazy<IDatastoreModel> _model;

        public DatastoreController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IDatastoreModel>(() => vSphereModelFactory.GetDatastoreModel());
        }

        /// <summary>
        /// Since this method is not async, a null session throws straight to the caller rather than
        /// through the returned task.
        /// </summary>
        public Task<List<DomainObjects.Datastore>> GetList(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            return _model.Value.GetList((DomainObjects.Impl.ClientSession)session);
        }

        public Task<List<DomainObjects.Datastore>> GetList(DomainObjects.IClientSession session, string[] managedObjectIds)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // An empty array is passed on; only null is refused.
            if (managedObjectIds == null)
                throw new ArgumentNullException(nameof(managedObjectIds));

            return _model.Value.GetList((DomainObjects.Impl.ClientSession)session, managedObjectIds);
        }
    }
}
