/*
 * Thrown for remote exit status 124, or when a command runs past its TimeoutSeconds; its message
 * appends the command text.
 */
namespace GartaTro.Ssh.Client.Exceptions;

public class SshTimeoutException : Exception
{
    public SshTimeoutException() : base("Ssh Command Timeout")
    { 
    
    }
    public SshTimeoutException(string command) : base("Ssh Command Timeout:" + command)
    {
    }
}
