/*
 * Thrown by the orchestrator and its file provider when an import, export or filter fails.
 */
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Exceptions
{
    public class RapidDiscoveryOrchestratorException : Exception
    {
        public RapidDiscoveryOrchestratorException(string message)
            : base(message)
        {
        }

        public RapidDiscoveryOrchestratorException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
