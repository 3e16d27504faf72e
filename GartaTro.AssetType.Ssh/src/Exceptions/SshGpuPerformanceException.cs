/*
 * Defines an exception for GPU performance failures over SSH, with constructors for a message
 * alone or a message with an inner exception.
 */
using System;
using System.CodeDom.Compiler;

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

        public SshGpuPerformanceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
