/*
 * Typed error for SSH connection failures, thrown by the connector when a socket error occurs.
 * Error defaults to ConnectionFailed, and only the three-argument constructor lets callers choose
 * another code.
 */
using System.Runtime.Serialization;

namespace GartaTro.Ssh.Client.Exceptions;

[Serializable]
public class SshConnectionException : Exception
{
    public SshConnectionError Error { get; }

    public SshConnectionException()
    {
        Error = SshConnectionError.ConnectionFailed;
    }

    public SshConnectionException(string message) : base(message) 
    {
        Error = SshConnectionError.ConnectionFailed;
    }

    public SshConnectionException(string message, Exception innerException) : base(message, innerException) 
    {
        Error = SshConnectionError.ConnectionFailed;
    }

    public SshConnectionException(SshConnectionError error, string message, Exception innerException) : base(message, innerException) 
    {
        Error = error;
    }

    /// <summary>
    /// Error is not read from the serialized data, so a deserialized instance always reports
    /// ConnectionFailed.
    /// </summary>
    protected SshConnectionException(SerializationInfo info, StreamingContext context) : base(info, context) 
    {
        Error = SshConnectionError.ConnectionFailed;
    }
}
