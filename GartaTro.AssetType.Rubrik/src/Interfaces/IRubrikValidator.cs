namespace GartaTro.AssetType.Rubrik.Interfaces
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Validate Rubrik.
    /// </summary>
    public interface IRubrikValidator
    {
        /// <summary>
        /// Validate credentials by logging in with given credentials.
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token.</param>
        /// <returns>Generate rubrik validator output.</returns>
        Task ValidateCredentials(CancellationToken cancellationToken);
    }
}
