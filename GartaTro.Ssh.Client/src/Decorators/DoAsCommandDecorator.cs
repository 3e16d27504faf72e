/*
 * Wraps a command so that reading Command yields it with a doas prefix. Setting Command, timeout
 * or options writes through to the inner command, so the prefix is never stored or doubled.
 */
namespace GartaTro.Ssh.Client.Decorators;

internal class DoAsCommandDecorator:ISshCommand
{
    private readonly ISshCommand _innerCommand;

    public DoAsCommandDecorator(ISshCommand cmd)
    {
        _innerCommand = cmd;
    }

    public string Command { get => "doas "+ _innerCommand.Command; set => _innerCommand.Command=value; }
    public uint TimeoutSeconds { get=>_innerCommand.TimeoutSeconds; set=>_innerCommand.TimeoutSeconds=value; }

    public SshCommandOptions Options
    {
        get=>_innerCommand.Options;
        set=>_innerCommand.Options=value;
    }
    public ElevationMethod ElevationMethod => ElevationMethod.DoAs;
}
