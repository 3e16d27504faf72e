using System.Security;
using System.Threading.Tasks;
using GartaTro.SyvoVel.DomainObjects;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.Controllers
{
    /// <summary>
    /// Turns what the user typed into the credential that discovery takes.
    /// </summary>
    public interface IRemoteCredentialController
    {
        /// <summary>
        /// One login for the protocol; a null user name (the local system) is kept as given.
        /// </summary>
        Task<IRemoteCredential> Get(CommunicationProtocol communicationProtocol, string username, SecureString password = null, SshElevationMethod? elevationMethod = null);
        /// <summary>
        /// An SSH login plus the elevated user: the su user, or with sudo the login user again
        /// with the sudo password.
        /// </summary>
        Task<IRemoteCredential> GetSsh(SshElevationMethod elevationMethod, string username, SecureString password, string suUsername, SecureString suPassword);
    }
}
