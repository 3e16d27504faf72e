/*
 * The orchestrator throws it when Active Directory rejects the credentials; SeltaRio throws it when
 * the user cancels the sign-in.
 */
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Exceptions
{
    public class RapidDiscoveryOrchestratorAuthenticationException : Exception
    {
        public RapidDiscoveryOrchestratorAuthenticationException(string message)
            : base(message)
        {
        }

        public RapidDiscoveryOrchestratorAuthenticationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
