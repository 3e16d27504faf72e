/*
 * Plain command holder with text, timeout and option flags, which never elevates by itself.
 */
namespace GartaTro.Ssh.Client;

public class SshCommand : ISshCommand
{
    public string Command {get;set;}
    public uint TimeoutSeconds { get; set; }
    public SshCommandOptions Options { get; set; }        

    public ElevationMethod ElevationMethod => ElevationMethod.None;
}
