/*
 * Typed error for rejected SSH logins, thrown by the connector in place of SSH.NET's exception of
 * the same name. Every constructor, the serialization one included, sets Error to
 * AuthenticationFailed, so callers can switch on Error alongside SshConnectionException.
 */
using System.Runtime.Serialization;

namespace GartaTro.Ssh.Client.Exceptions;

[Serializable]
public class SshAuthenticationException : Exception
{
    public SshConnectionError Error { get; }

    public SshAuthenticationException()
    {
        Error = SshConnectionError.AuthenticationFailed;
    }

    public SshAuthenticationException(string message) : base(message) 
    {
        Error = SshConnectionError.AuthenticationFailed;
    }

    public SshAuthenticationException(string message, Exception innerException) : base(message, innerException) 
    {
        Error = SshConnectionError.AuthenticationFailed;
    }

    protected SshAuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context) 
    {
        Error = SshConnectionError.AuthenticationFailed;
    }
}
