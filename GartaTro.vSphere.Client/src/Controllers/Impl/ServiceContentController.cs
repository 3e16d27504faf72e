/*
 * Reads the server's about information through one lazily created model, either synchronously for
 * an existing session or asynchronously for a bare server address.
 */
using System;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.Models;
using DomainObjects = GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class ServiceContentController : IServiceContentController
    {
        private readonly Lazy<IServiceContentModel> _model;

        public ServiceContentController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IServiceContentModel>(() => vSphereModelFactory.GetServiceContentModel());
        }

        public DomainObjects.AboutInfo GetAboutInfo(DomainObjects.IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // Synchronous: the model's result is returned directly, and a session that is not a
            // ClientSession throws InvalidCastException.
            return _model.Value.GetAboutInfo((DomainObjects.Impl.ClientSession)session);
        }

        public async Task<DomainObjects.AboutInfo> GetAboutInfo(string serverAddress)
        {
            // An empty or whitespace-only address is also reported as ArgumentNullException.
            if (string.IsNullOrWhiteSpace(serverAddress))
                throw new ArgumentNullException(nameof(serverAddress));

            return await _model.Value.GetAboutInfo(serverAddress);
        }
    }
}
