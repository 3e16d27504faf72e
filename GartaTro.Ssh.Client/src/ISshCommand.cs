/*
 * Contract shared by plain commands and the elevation decorators that wrap them.
 */
namespace GartaTro.Ssh.Client;

public interface ISshCommand
{
    string Command { get; set; }
    uint TimeoutSeconds { get; set; }
    SshCommandOptions Options { get; set; }
    ElevationMethod ElevationMethod { get; }
}
