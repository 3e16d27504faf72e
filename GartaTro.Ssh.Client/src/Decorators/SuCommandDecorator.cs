/*
 * Wraps a command so that reading Command yields a shell line. The line pipes the su password into
 * su --login for the configured user and runs the inner command through -c. The plaintext is taken
 * from the SecureString by Encryption.HandleSecureString and used inside its callback. The line is
 * rebuilt on every read.
 */
using GartaTro.Collector.Common.Helper;
using System.Security;

namespace GartaTro.Ssh.Client.Decorators;

internal class SuCommandDecorator : ISshCommand
{
    private readonly ISshCommand _innerCommand;
    private readonly string _suUsername;
    private readonly SecureString _suPassword;

    public SuCommandDecorator(ISshCommand cmd, string suUsername, SecureString suPassword)
    {
        _innerCommand = cmd;
        _suUsername = suUsername;
        _suPassword = suPassword;
    }

    public string Command
    {
        get {

            string result =null;
            Encryption.HandleSecureString(_suPassword, (pwd) => {
                // Single quotes are closed, escaped and reopened, so ab'c becomes ab'\''c and the
                // password stays one single-quoted echo argument.
                var escapedPwd = pwd?.Replace("'", "'\\''");
                // The inner command is single-quoted the same way, so the outer shell passes it to
                // su as written.
                result= "echo '"+escapedPwd+"' | su --login "+_suUsername+" -c '"+_innerCommand.Command?.Replace("'", "'\\''")+"'";                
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
    public ElevationMethod ElevationMethod => ElevationMethod.Su;
}
