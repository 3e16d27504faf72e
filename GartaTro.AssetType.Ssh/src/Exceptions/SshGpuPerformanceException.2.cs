/*
 * Declares a serializable exception that carries a message and, optionally, the exception that
 * caused it, and is excluded from coverage measurement.
 */
using System;

namespace GartaTro.AssetType.Ssh.Exceptions
{
    [Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class SshGpuPerformanceException : Exception
    {
        public SshGpuPerformanceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Passing the cause to the base constructor exposes it as InnerException, so the original
        /// failure and its stack trace survive the wrapping.
        /// </summary>
        public SshGpuPerformanceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
