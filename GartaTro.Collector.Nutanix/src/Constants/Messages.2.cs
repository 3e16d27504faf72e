/*
 * Fixed user-facing text for connection, address, credential and cancellation failures, kept as
 * constants so every caller reports the same wording. Being const, the strings are compiled into
 * each caller.
 */
using System.Diagnostics.CodeAnalysis;
#pragma warning disable SA1300

namespace GartaTro.Collector.Nutanix.Constants
{
    [ExcludeFromCodeCoverage]
    public static class Messages
    {
        /// <summary>
        /// ConnectionAttempt and SocketOperation read as low-level socket wording, while
        /// ConnectionError gives the user steps to check.
        /// </summary>
        public const string ConnectionAttempt = "A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond.";
        public const string ConnectionError = "The connection failed to your Nutanix environment. This can be network-related error, the environment is not found or is not accessible. Please verify your connection is enabled and try again.";
        public const string InvalidAddress = "Invalid Address. Please check provided Prism Element IP.";
        public const string InvalidCredentials = "Invalid Credentials. Please check provided Username and Password.";
        public const string OperationCancelled = "The operation was cancelled.";
        public const string SocketOperation = "A socket operation was attempted to an unreachable host.";
    }
}
