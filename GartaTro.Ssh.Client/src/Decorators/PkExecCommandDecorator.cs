/*
 * Same pass-through wrapper as the doas decorator, but with a pkexec prefix. This wrapper supplies
 * no password; the text is only prefixed, and all setters reach the inner command.
 */
namespace GartaTro.Ssh.Client.Decorators;

internal class PkExecCommandDecorator:ISshCommand
{
    private readonly ISshCommand _innerCommand;

    public PkExecCommandDecorator(ISshCommand cmd)
    {
        _innerCommand = cmd;
    }

    public string Command { get => "pkexec "+ _innerCommand.Command; set => _innerCommand.Command=value; }
    public uint TimeoutSeconds { get=>_innerCommand.TimeoutSeconds; set=>_innerCommand.TimeoutSeconds=value; }
    public SshCommandOptions Options
    {
        get=>_innerCommand.Options;
        set=>_innerCommand.Options=value;

    }
    public ElevationMethod ElevationMethod => ElevationMethod.PkExec;
}
