using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Exceptions;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Utilities;
using Microsoft.Azure.Management.ResourceManager.Fluent;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.Rest.Azure;

namespace GartaTro.Cloud.Azure.Collector
{
    /// <summary>
    /// Checks a service principal by signing in with it and reading the subscription it is meant
    /// to collect.
    /// </summary>
    public class CredentialValidator
    {
        private readonly Credentials _credentials;

        /// <summary>
        /// Every part must be non-empty, so a blank field fails here and never reaches Azure.
        /// </summary>
        public CredentialValidator(string clientId, string clientSecret, string tenantId, string subscriptionId)
        {
            Guard.ArgumentIsNotNullOrEmpty(clientId, nameof(clientId));
            Guard.ArgumentIsNotNullOrEmpty(clientSecret, nameof(clientSecret));
            Guard.ArgumentIsNotNullOrEmpty(tenantId, nameof(tenantId));
            Guard.ArgumentIsNotNullOrEmpty(subscriptionId, nameof(subscriptionId));

            _credentials = new Credentials
            {
                ClientId = clientId,
                ClientSecret = clientSecret,
                TenantId = tenantId,
                SubscriptionId = subscriptionId
            };
        }

        /// <summary>
        /// Returns true or throws: AzureInvalidCredentialsException when the sign-in service refuses
        /// the principal or Resource Manager refuses it the subscription, AzureConnectivityException
        /// for any other failure to get an answer.
        /// </summary>
        public async Task<bool> SignInAsync(CancellationToken cancellationToken)
        {
            try
            {
                var azureCredentials = AzureClientFactory.ToAzureCredentials(_credentials);
                using (var client = new SubscriptionClient(AzureClientFactory.CreateRestClient(azureCredentials)))
                {
                    // The first request signs in (token from the tenant), then reads the subscription.
                    await client.Subscriptions.GetAsync(_credentials.SubscriptionId, cancellationToken).ConfigureAwait(false);
                }
                return true;
            }
            catch (Exception ex) when (IsRefusal(ex))
            {
                throw new AzureInvalidCredentialsException(ex);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException) || !cancellationToken.IsCancellationRequested)
            {
                throw new AzureConnectivityException(ex);
            }
        }

        /// <summary>
        /// The sign-in service answered with an error about the request (unknown tenant or client,
        /// wrong secret), or Resource Manager answered that the subscription is not there or not
        /// allowed for this principal.
        /// </summary>
        private static bool IsRefusal(Exception ex)
        {
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e is AdalServiceException adal && adal.StatusCode >= 400 && adal.StatusCode < 500)
                {
                    return true;
                }
                if (e is CloudException cloud && cloud.Response != null &&
                    (cloud.Response.StatusCode == HttpStatusCode.Unauthorized ||
                     cloud.Response.StatusCode == HttpStatusCode.Forbidden ||
                     cloud.Response.StatusCode == HttpStatusCode.NotFound))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
