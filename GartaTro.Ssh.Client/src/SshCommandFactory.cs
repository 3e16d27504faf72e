/*
 * Builds command objects from one shared SshConfig. Plain commands are returned as SshCommand.
 * Elevated ones get the RunElevated flag added and are then wrapped in the decorator for the
 * configured elevation method, which rewrites the command text each time it is read. The
 * decorators write timeout and option changes through to the wrapped command, so both views stay
 * in step.
 */
using GartaTro.Ssh.Client.Decorators;

namespace GartaTro.Ssh.Client;

public class SshCommandFactory:ISshCommandFactory
{
    private readonly SshConfig _configuration;
    
    public SshCommandFactory(SshConfig configuration)
    {
        _configuration=configuration;

    }
    public static ISshCommandFactory CreateFactory(SshConfig configuration)
    {
        return new SshCommandFactory(configuration); 
    }

    public ISshCommand CreateCommand(string command, SshCommandOptions options = SshCommandOptions.None, uint timeoutSeconds = 30)
    {
        return new SshCommand() { Command = command, Options = options, TimeoutSeconds = timeoutSeconds };
    }

    public ISshCommand CreateElevatedCommand(string command, SshCommandOptions options = SshCommandOptions.None, uint timeoutSeconds = 30)
    {
        var cmd=new SshCommand()
            { Command = command, Options = (options | SshCommandOptions.RunElevated), TimeoutSeconds = timeoutSeconds };
        // Elevation is chosen from the configuration, not per call, so every elevated command from
        // one factory uses the same method.
        return ApplyElevation(cmd);
    }

    private ISshCommand ApplyElevation(ISshCommand command)
    {
        switch (_configuration.ElevationMethod)
        {
            case ElevationMethod.Sudo:
                // Sudo is fed the SSH login password, not SuPassword.
                return new SudoCommandDecorator(command, _configuration.SshPassword);
            case ElevationMethod.Su:
                return new SuCommandDecorator(command, _configuration.SuUsername,
                    _configuration.SuPassword);
            case ElevationMethod.DoAs:
                return new DoAsCommandDecorator(command);
            case ElevationMethod.PkExec:
                return new PkExecCommandDecorator(command);
            // With None, or any value not listed, the command is returned unwrapped even though it
            // carries the RunElevated flag.
            case ElevationMethod.None:                
            default:
                return command;
        }               
    }

   
}
