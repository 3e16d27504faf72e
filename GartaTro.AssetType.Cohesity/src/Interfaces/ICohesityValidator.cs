using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Cohesity.Interfaces
{
    /// <summary>
    /// Interface for the Cohesity credential validator.
    /// </summary>
    public interface ICohesityValidator
    {
        /// <summary>
        /// Used to validate the credential.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to stop the operation.</param>
        /// <returns></returns>
        Task<bool> ValidateCredentials(CancellationToken cancellationToken);
    }
}
