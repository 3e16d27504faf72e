/*
 * Wraps a command so that reading Command yields a line that echoes the SSH password into sudo -S,
 * followed by the inner command. sudo -S reads the password from standard input. Setters write
 * through to the inner command, and the line is rebuilt on each read.
 */
using GartaTro.Collector.Common.Helper;
using System.Security;

namespace GartaTro.Ssh.Client.Decorators;

internal class SudoCommandDecorator:ISshCommand
{
    private readonly ISshCommand _innerCommand;
    private readonly SecureString _sudoPassword;

    public SudoCommandDecorator(ISshCommand cmd, SecureString sudoPassword)
    {
        _innerCommand = cmd;
        _sudoPassword=sudoPassword;

    }

    public string Command
    {
        get {
            
            string result = null;
            Encryption.HandleSecureString(_sudoPassword, (pwd) => {
                // Backslashes are doubled first because echo -e treats them as escapes; quotes are
                // then escaped as in su. For example, a\b'c becomes a\\b'\''c.
                var escapedPwd = pwd?.Replace("\\", "\\\\").Replace("'", "'\\''");
                // echo -e turns the literal \n into a newline after the password.
                result = "echo -e '" + escapedPwd + "\\n' | sudo -S " + _innerCommand.Command;
            });
            return result;
        }              
            
        set => _innerCommand.Command=value;
    }
    public uint TimeoutSeconds { get=>_innerCommand.TimeoutSeconds; set=>_innerCommand.TimeoutSeconds=value; }

    public SshCommandOptions Options
    {
        get=>_innerCommand.Options;
        set=>_innerCommand.Options=value;
    }
    public ElevationMethod ElevationMethod => ElevationMethod.Sudo;
}
