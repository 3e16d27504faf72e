/*
 * Opens a session on a server using a SecureString password, and closes it again. The returned
 * session is what most other controllers take.
 */
using System.Security;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IClientSessionController
    {
        Task<IClientSession> Login(string hostname, string username, SecureString password);
        Task Logout(IClientSession session);
    }
}
