/*
 * Exception types that the SCP proxy throws in place of socket and SSH.NET errors. Callers can
 * tell a missing file, a failed connection, absent SSH, rejected credentials, an unsupported
 * cipher and an unconnected client apart by type. The downloader skips a missing file, and any of
 * the others ends the download.
 */
using System;

namespace GartaTro.AssetType.WelleVex.ScpClient.Adaptor
{
    /// <summary>
    /// Raised when the remote scp reports that the requested path does not exist.
    /// </summary>
    public class ScpClientFileNotFoundException : Exception
    {
        public ScpClientFileNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ScpClientFailedToConnectException : Exception
    {
        public ScpClientFailedToConnectException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Raised when Download or an event subscription comes without a connected client.
    /// </summary>
    public class ScpClientIsNotConnectedException : Exception
    {
        public ScpClientIsNotConnectedException(string message) : base(message)
        {
        }
    }

    public class ScpClientSshNotSupportedException : Exception
    {
        public ScpClientSshNotSupportedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ScpClientPermissionDeniedException : Exception
    {
        public ScpClientPermissionDeniedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ScpClientEncryptionAlgorithmNotSupportedException : Exception
    {
        public ScpClientEncryptionAlgorithmNotSupportedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
