/*
 * Lists datacenters through a datacenter model that the factory builds on the first call, after
 * checking the session and casting it to the concrete ClientSession.
 */
using GartaTro.vSphere.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DomainObjects = GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class DatacenterController : IDatacenterController
    {
        private readonly Lazy<IDatacenterModel> _model;

        public DatacenterController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IDatacenterModel>(() => vSphereModelFactory.GetDatacenterModel());
        }

        public Task<List<DomainObjects.Datacenter>> GetList(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // The cast requires the concrete ClientSession; other implementations throw
            // InvalidCastException.
            return _model.Value.GetList((DomainObjects.Impl.ClientSession)session);
        }
    }
}
