/*
 * Turns the outcome of CredentialManager.ValidateCredentials into either success or a
 * NutanixConnectionException that carries a user-facing message and a short title. The adaptor
 * builds this validator from its own CredentialManager and calls it during initialization, so
 * every connection problem reaches the caller as one exception type.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Nutanix;
using GartaTro.Collector.Nutanix.Exceptions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Represents the interface for credential validation functionality.
    /// </summary>
    public interface INutanixCredentialValidator
    {
        /// <summary>
        /// Validates the credentials asynchronously.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token to cancel the validation operation.</param>
        /// <returns>A <see cref="Task{bool}"/> representing the asynchronous validation operation.</returns>
        Task<bool> ValidateCredentials(CancellationToken cancellationToken);
    }

    /// <summary>
    /// Represents a credential validator for Nutanix.
    /// </summary>
    public class NutanixCredentialValidator : INutanixCredentialValidator
    {
        private readonly CredentialManager _credentialsManager;
        private ITrace Trace { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="credentialManager">The credential manager for Nutanix.</param>
        /// <param name="trace">The trace for the credential validator.</param>
        public NutanixCredentialValidator(CredentialManager credentialManager, ITrace trace)
        {
            _credentialsManager = credentialManager;
            // The trace is wrapped in a ContextLogger tagged NutanixCollector, which sets
            // validator messages apart from the adaptor logger's NutanixAdapter context.
            Trace = new ContextLogger(trace, "NutanixCollector");
            Trace.Debug($"{nameof(NutanixCredentialValidator)} started");
        }

        /// <summary>
        /// Validates the credentials.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>True if credentials are valid; otherwise, false.</returns>
        public async Task<bool> ValidateCredentials(CancellationToken cancellationToken)
        {
            try
            {
                bool isValidClient = await _credentialsManager.ValidateCredentials(cancellationToken);
                // A false result is also turned into an exception, so callers never see false: the
                // method only returns true or throws.
                if (!isValidClient) throw new NutanixConnectionException("There was an unexpected error while trying to connect to the host machine, please try again.", "Unexpected Error");
            }
            catch (NutanixConnectionException)
            {
                // This clause must stay ahead of the general Exception clause. Without it, the
                // Unexpected Error thrown just above would be caught again and rewrapped as a
                // Connection Error.
                throw;
            }
            catch (InvalidCredentialsException ex)
            {
                // Rejected credentials get the Authentication Failed title, with the original
                // exception kept as the inner exception.
                throw new NutanixConnectionException("One or more of the credentials you entered are incorrect, please check these details and try again.", "Authentication Failed", ex);
            }
            catch (Exception ex)
            {
                // Any other exception becomes a Connection Error. This includes an
                // OperationCanceledException if the token cancels the credential manager's call.
                throw new NutanixConnectionException("The connection failed. This can be a network related error, please verify your connection is enabled and try again.", "Connection Error", ex);
            }
            return true;
        }
    }
}
