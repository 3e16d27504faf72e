/*
 * Exception for Kubernetes connection and collection failures, carrying a message and optionally
 * the underlying cause as its inner exception.
 */
namespace GartaTro.AssetType.Kubernetes.Exceptions
{
    using System;

    public class KubernetesConnectorException : Exception
    {
        public KubernetesConnectorException(string message, Exception inner)
            : base(message, inner) { }

        public KubernetesConnectorException(string message)
            : base(message) { }
    }
}
