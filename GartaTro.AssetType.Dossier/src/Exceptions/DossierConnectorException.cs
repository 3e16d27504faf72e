/*
 * Exception type for connector failures; both constructors only pass their arguments to the base
 * Exception.
 */
using System;

namespace GartaTro.AssetType.Dossier.Exceptions
{
    /// <summary>
    /// Custom exception class for Dossier Connector
    /// </summary>
    public class DossierConnectorException : Exception
    {
        /// <summary>
        /// Keeps the underlying exception as InnerException, so its stack trace is preserved.
        /// </summary>
        public DossierConnectorException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public DossierConnectorException(string message)
            : base(message)
        {
        }
    }
}
