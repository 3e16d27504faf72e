/*
 * Raised by ASUP validation, carrying a user-facing message and, where present, the underlying
 * parser exception.
 */
using System;

namespace GartaTro.AssetType.WelleVex.Parser
{
    public class WelleVexValidationException : Exception
    {
        public WelleVexValidationException(string message) : base(message) { }

        public WelleVexValidationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
