/*
 * Holds a command's text, timeout and options unchanged, and reports "none" as its elevation
 * method.
 */
using GartaTro.AssetType.Ssh.Contracts;

namespace GartaTro.AssetType.Ssh.Network
{
    public class SshCommand : ISshCommand
    {
        public string Command { get; set; }
        public uint TimeoutSeconds { get; set; }
        public SshCommandOptions Options { get; set; }
        public string ElevationMethod => "none";
    }
}
