/*
 * Thrown by DiscoveryActiveDirectoryDataProvider when the directory rejects the credentials; the
 * rapid discovery orchestrator turns it into RapidDiscoveryOrchestratorAuthenticationException.
 */
using System;

namespace GartaTro.AssetType.DiscoveryActiveDirectory.Exceptions
{
    public class ActiveDirectoryAuthenticationFailedException : Exception
    {
        public ActiveDirectoryAuthenticationFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
