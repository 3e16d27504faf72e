/*
 * Fixed user-facing texts for a cancelled operation and for connection failures: a bad address, an
 * unreachable host, wrong credentials, a general connection failure and a connection attempt that
 * timed out. The class holds only constants.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Constants
{
    /// <summary>
    /// Keeps this class out of code-coverage results.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class Messages
    {
        public const string OperationCancelled = "The operation was cancelled.";
        public const string InvalidAddress = "Invalid Address. Please check provided Prism Element IP.";
        public const string SocketOperation = "A socket operation was attempted to an unreachable host.";
        public const string InvalidCredentials = "Invalid Credentials. Please check provided Username and Password.";
        public const string ConnectionError = "The connection failed to your Nutanix environment. This can be network-related error, the environment is not found or is not accessible. Please verify your connection is enabled and try again.";
        public const string ConnectionAttempt = "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond.";
    }
}
