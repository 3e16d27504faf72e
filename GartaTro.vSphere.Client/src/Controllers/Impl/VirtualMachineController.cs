/*
 * Returns virtual machines from a lazily built model, either all of them or those with the given
 * managed object ids. Argument checks throw at the call because neither overload is async.
 */
using System;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.Models;
using System.Collections.Generic;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class VirtualMachineController : IVirtualMachineController
    {
        private readonly Lazy<IVirtualMachineModel> _model;

        public VirtualMachineController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IVirtualMachineModel>(() => vSphereModelFactory.GetVirtualMachineModel());
        }
        public Task<List<VirtualMachine>> GetList(IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // The concrete ClientSession is required here; another IClientSession type fails this
            // cast.
            return _model.Value.GetList((ClientSession)session);
        }

        public Task<List<VirtualMachine>> GetList(IClientSession session, string[] managedObjectIds)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // Only null ids are refused; an empty array is forwarded.
            if (managedObjectIds == null)
                throw new ArgumentNullException(nameof(managedObjectIds));

            return _model.Value.GetList((ClientSession)session, managedObjectIds);
        }
    }
}
