/*
 * UnityConnector throws this for failed requests, bad replies and a missing CSRF token; the
 * two-argument form keeps the underlying error as the inner exception.
 */
using System;

namespace GartaTro.AssetType.Unity.Exceptions
{
    public class UnityConnectorException : Exception
    {
        public UnityConnectorException(string message, Exception inner)
            : base(message, inner)
        {
        }
        public UnityConnectorException(string message)
           : base(message)
        {
        }
    }
}
