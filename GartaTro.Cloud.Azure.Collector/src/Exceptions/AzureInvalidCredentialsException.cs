using System;

namespace GartaTro.Cloud.Azure.Collector.Exceptions
{
    /// <summary>
    /// Thrown when Azure refuses the service principal (client id, secret, tenant) or its access to
    /// the subscription
    /// </summary>
    public class AzureInvalidCredentialsException : Exception
    {
        public AzureInvalidCredentialsException(Exception inner) : base("Azure refused the credentials.", inner)
        {
        }
    }
}
