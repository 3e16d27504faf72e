/*
 * Checks Azure credentials for the connector. The constructor stores an AzureConfig and wraps the
 * given trace in a logger tagged with the class name. ValidateCredentials passes the four config
 * values to a CredentialValidator and blocks on its sign-in. HandleException turns any failure
 * during that check into an AzureConnectorException whose message and title depend on the failure
 * type, so callers get either the sign-in result or that exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using GartaTro.AssetType.Azure.Config;
using GartaTro.AssetType.Azure.Exceptions;
using GartaTro.Cloud.Azure.Collector;
using GartaTro.Cloud.Azure.Collector.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace GartaTro.AssetType.Azure.Helpers
{
    [ExcludeFromCodeCoverage]
    public class AzureConnector : IAzureConnector
    {
        private readonly AzureConfig _config;

        /// <summary>
        /// trace log
        /// </summary>
        ITrace Trace { get; }

        public AzureConnector(ITrace traceLog, AzureConfig config)
        {
            Enforce.NotNull(config, nameof(config));

            Trace = new ContextLogger(traceLog, nameof(AzureConnector));
            _config = config;

            Trace.Debug("AzureConnector started");
        }

        public bool ValidateCredentials()
        {
            try
            {
                var validator = new CredentialValidator(_config.ClientId, _config.ClientSecret, _config.TenantId, _config.SubscriptionId);
                // Result blocks the calling thread until sign-in completes; a fault in the task
                // surfaces as an AggregateException, handled below.
                return validator.SignInAsync(CancellationToken.None).Result;
            }
            catch (AggregateException aex)
            {
                // HandleException throws on every path, so only the first inner exception is
                // translated and the rest are never visited.
                foreach(var ex in aex.InnerExceptions)
                {
                    HandleException(ex);
                }
            }
            catch(Exception ex)
            {
                HandleException(ex);
            }

            return false;
        }

        /// <summary>
        /// Connectivity and invalid-credential failures get specific titles; any other exception
        /// becomes a generic Error, always keeping the original as the inner exception.
        /// </summary>
        private void HandleException(Exception ex)
        {
            if (ex is AzureConnectivityException)
            {
                throw new AzureConnectorException(
                    "The connection failed to your Azure environment. This can be a network related error, the environment is not found or not accessible. Please verify your connection is enabled and try again.",
                    "Connection Error",
                    ex);
            }
            else if (ex is AzureInvalidCredentialsException)
            {
                throw new AzureConnectorException(
                    "One or more of the credentials you entered are incorrect, please check these details and try again.",
                    "Authentication Failed",
                    ex);
            }

            throw new AzureConnectorException(
                "GartaTro was unable to collect from Azure due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.",
                "Error",
                ex);
        }
    }
}
