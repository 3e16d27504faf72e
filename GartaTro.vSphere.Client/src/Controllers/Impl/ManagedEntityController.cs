/*
 * Reads property sets for nine kinds of inventory object. Each method checks the session, builds a
 * fresh descriptor for its kind, and passes it to one shared model Get together with the concrete
 * ClientSession and a fixed false flag; Get returns a list of dictionaries. The descriptor
 * supplies the type name and the child property names requested, so adding a kind means adding a
 * descriptor and a method of this same shape. The factory creates the model on first use, and all
 * nine methods then reuse it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.BusinessObjects;
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Models;
using DomainObjects = GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class ManagedEntityController : IManagedEntityController
    {
        /// <summary>
        /// One model instance serves every Get method below; Lazy builds it on the first call.
        /// </summary>
        private readonly Lazy<IManagedEntityModel> _model;

        public ManagedEntityController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IManagedEntityModel>(() => vSphereModelFactory.GetManagedEntityModel());
        }

        /// <summary>
        /// Being async, these methods report a null session through the returned task, and a
        /// session that is not a ClientSession fails its cast inside the task as well.
        /// </summary>
        public async Task<List<Dictionary<string, object>>> GetComputeResources(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // This descriptor holds nine compute resource property names, from
            // configManagerEnabled to summary, and builds a new array each time they are read.
            var descriptor = new ComputeResourceDescriptor();
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }

        public async Task<List<Dictionary<string, object>>> GetDatacenters(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // Datacenter requests ask for seven properties, including the datastore, host, network
            // and vm folder properties.
            var descriptor = new DatacenterDescriptor();
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }

        public async Task<List<Dictionary<string, object>>> GetDatastores(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            var descriptor = new DatastoreDescriptor();
            // The datastore descriptor asks for seven properties, such as browser, host, summary
            // and vm.
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }

        public async Task<List<Dictionary<string, object>>> GetDistributedVirtualSwitches(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            var descriptor = new DistributedVirtualSwitchDescriptor();
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }

        public async Task<List<Dictionary<string, object>>> GetFolders(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            var descriptor = new FolderDescriptor();
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }

        public async Task<List<Dictionary<string, object>>> GetHostSystems(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            var descriptor = new HostSystemDescriptor();
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }

        public async Task<List<Dictionary<string, object>>> GetNetworks(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            var descriptor = new NetworkDescriptor();
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }

        public async Task<List<Dictionary<string, object>>> GetResourcePools(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            var descriptor = new ResourcePoolDescriptor();
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }

        public async Task<List<Dictionary<string, object>>> GetVirtualMachines(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            var descriptor = new VirtualMachineDescriptor();
            return await _model.Value.Get((ClientSession)session, descriptor, false);
        }
    }
}
