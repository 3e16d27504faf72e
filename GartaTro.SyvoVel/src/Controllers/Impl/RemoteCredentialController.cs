using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Impl;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.Controllers.Impl
{
    /// <summary>
    /// Builds remote credentials from the values as typed; nothing is checked or stored here.
    /// </summary>
    public class RemoteCredentialController : IRemoteCredentialController
    {
        public Task<IRemoteCredential> Get(CommunicationProtocol communicationProtocol, string username, SecureString password = null, SshElevationMethod? elevationMethod = null)
        {
            IRemoteCredential remoteCredential = new RemoteCredential(communicationProtocol, elevationMethod, new List<ICredential> { new Credential(username, password) });
            return Task.FromResult(remoteCredential);
        }

        public Task<IRemoteCredential> GetSsh(SshElevationMethod elevationMethod, string username, SecureString password, string suUsername, SecureString suPassword)
        {
            IRemoteCredential remoteCredential = new RemoteCredential(CommunicationProtocol.Ssh, elevationMethod, new List<ICredential>
            {
                new Credential(username, password),
                new Credential(suUsername, suPassword)
            });
            return Task.FromResult(remoteCredential);
        }
    }
}
