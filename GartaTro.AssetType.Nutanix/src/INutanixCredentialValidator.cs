/*
 * Contract for checking Nutanix credentials asynchronously, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Nutanix
{
    public interface INutanixCredentialValidator
    {
        Task<bool> ValidateCredentials(CancellationToken cancellationToken);
    }
}
