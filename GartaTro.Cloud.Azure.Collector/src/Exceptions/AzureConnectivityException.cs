using System;

namespace GartaTro.Cloud.Azure.Collector.Exceptions
{
    /// <summary>
    /// Used to represent an arbitrary error while connecting to Azure
    /// </summary>
    public class AzureConnectivityException : Exception
    {
        public AzureConnectivityException(Exception inner) : base("Could not reach Azure.", inner)
        {
        }
    }
}
