/*
 * Bit flags combined with |. The connector reads only Optional, and the factory sets RunElevated;
 * UseCommandTimeout makes the asset type's command wrapper show the timeout in place of the text.
 */
namespace GartaTro.Ssh.Client;

[Flags]
public enum SshCommandOptions
{
    None = 0,
    Optional = 0x1,
    Quiet = 0x2,
    NoEmptyResult = 0x4,
    RunElevated = 0x8,
    UseCommandTimeout = 0x10
}
