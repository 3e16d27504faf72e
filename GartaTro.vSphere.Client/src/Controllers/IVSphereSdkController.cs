/*
 * Checks whether a server address exposes the SDK, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IVSphereSdkController
    {
        Task<bool> IsSdkPresent(string serverAddress, CancellationToken cancellationToken);
    }
}
