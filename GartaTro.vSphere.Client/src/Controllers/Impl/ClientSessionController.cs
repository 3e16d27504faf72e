/*
 * Checks sign-in and sign-out arguments, then hands them to a client session model that the
 * injected factory builds on first use. Login returns the session object that the other
 * controllers take, and Logout takes that object back.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Models;
using System;
using System.Security;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class ClientSessionController : IClientSessionController
    {
        /// <summary>
        /// Created from the factory only when Login or Logout first reads Value, so constructing
        /// the controller never calls the factory.
        /// </summary>
        private readonly Lazy<IClientSessionModel> _model;

        public ClientSessionController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IClientSessionModel>(()=> vSphereModelFactory.GetClientSessionModel());
        }

        /// <summary>
        /// Because the method is async, a rejected argument does not throw at the call; the
        /// exception comes through the returned task when it is awaited.
        /// </summary>
        public async Task<IClientSession> Login(string hostname, string username, SecureString password)
        {
            if (string.IsNullOrWhiteSpace(hostname))
                throw new ArgumentException(nameof(hostname));

            if (string.IsNullOrWhiteSpace(username))
                throw new ArgumentException(nameof(username));

            if (password == null)
                throw new ArgumentNullException(nameof(password));

            if (password.Length == 0)
                throw new ArgumentException(nameof(password));

            return await _model.Value.Login(hostname, username, password);
        }

        public async Task Logout(IClientSession session)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            await _model.Value.Logout(session);
        }
    }
}
