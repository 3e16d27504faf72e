/*
 * Checks, with cancellation support, whether a server address exposes the SDK.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Models
{
    public interface IVSphereSdkModel
    {
        Task<bool> IsSdkPresent(string serverAddress, CancellationToken cancellationToken);
    }
}
