/*
 * Codes carried by the Error property of the typed SSH exceptions.
 */
namespace GartaTro.Ssh.Client.Exceptions;

public enum SshConnectionError
{    
    AuthenticationFailed,
    ConnectionFailed,
    TimeOut,
    InvalidTarget
}
