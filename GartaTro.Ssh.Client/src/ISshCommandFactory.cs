/*
 * Creates plain or elevated commands; both default to no options and a 30-second timeout.
 */
namespace GartaTro.Ssh.Client;

public interface ISshCommandFactory
{            
    ISshCommand CreateCommand(string command,SshCommandOptions options = SshCommandOptions.None, uint timeoutSeconds = 30);

    ISshCommand CreateElevatedCommand(string command, SshCommandOptions options = SshCommandOptions.None, uint timeoutSeconds = 30);
}
