/*
 * Checks the session and returns the folder model's list task; the model comes from the factory
 * the first time it is needed.
 */
using System;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.Models;
using System.Collections.Generic;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class FolderController : IFolderController
    {
        private readonly Lazy<IFolderModel> _model;

        public FolderController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IFolderModel>(() => vSphereModelFactory.GetFolderModel());
        }
        public Task<List<Folder>> GetList(IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // Throws InvalidCastException if the session is some IClientSession other than
            // ClientSession.
            return _model.Value.GetList((ClientSession)session);
        }
    }
}
