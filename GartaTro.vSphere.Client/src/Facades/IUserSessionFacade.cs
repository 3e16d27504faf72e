/*
 * Logs in and out through the session manager reference on a service port. The locale is optional
 * and defaults to null.
 */
using System.Security;
using System.Threading.Tasks;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Facades
{
    public interface IUserSessionFacade
    {
        Task<UserSession> Login(VimPortType vimPort, ManagedObjectReference sessionManagerReference, string username, SecureString password, string locale = null);
        Task Logout(VimPortType vimPort, ManagedObjectReference sessionManagerReference);
    }
}
