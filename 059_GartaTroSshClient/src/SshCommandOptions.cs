/*
 * Bit flags combined with |. The connector reads only Optional, and the factory sets RunElevated.
 */
namespace GartaTro.Ssh.Client;

[Flags]
public enum SshCommandOptions
{
    None = 0,
    Optional = 0x1,
    Quiet = 0x2,
    NoEmptyResult = 0x4,
    RunElevated = 0x8 
}
