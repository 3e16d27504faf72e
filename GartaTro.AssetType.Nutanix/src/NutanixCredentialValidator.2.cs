/*
 * Checks the stored Nutanix credentials against the host and turns every failure into a
 * NutanixConnectionException that carries a user-facing message and a short title.
 */
using System;
using NutanixSdk = GartaTro.Collector.Nutanix;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Nutanix.Infrastructure.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace GartaTro.AssetType.Nutanix
{
    public class NutanixCredentialValidator : INutanixCredentialValidator
    {
        private readonly NutanixSdk.CredentialManager _credentialsManager;

        private ITrace Trace { get; }
        public NutanixCredentialValidator(NutanixSdk.CredentialManager credentialManager , ITrace trace)
        {
            _credentialsManager = credentialManager;
            // Messages from this class are tagged with the NutanixCollector context.
            Trace = new ContextLogger(trace, "NutanixCollector");
            Trace.Debug("NutanixCredentialValidator started");
        }

        /// <summary>
        /// Returns true or throws; it never returns false. A false result from the credential
        /// manager becomes an Unexpected Error exception, and bad credentials become Authentication
        /// Failed. Any other exception becomes Connection Error. Both of these wrap the original as
        /// the inner exception.
        /// </summary>
        public async Task<bool> ValidateCredentials(CancellationToken cancellationToken)
        {
            try
            {

                bool result = await _credentialsManager.ValidateCredentials(cancellationToken);

                if (!result)
                {
                    throw new NutanixConnectionException("There was an unexpected error while trying to connect to the host machine, please try again.", "Unexpected Error");
                }


            }
            catch (NutanixConnectionException)
            {
                // This must stay the first catch. It lets the exception thrown for a false result
                // pass through unchanged, instead of the general catch below rewrapping it as a
                // connection error.
                throw;
            }
            catch (NutanixSdk.Exceptions.InvalidCredentialsException ex)
            {
                throw new NutanixConnectionException("One or more of the credentials you entered are incorrect, please check these details and try again.", "Authentication Failed", ex);
            }
            catch (Exception ex)
            {
                throw new NutanixConnectionException("The connection failed. This can be a network related error, please verify your connection is enabled and try again.", "Connection Error", ex);
            }

            return true;
        }
    }
}
