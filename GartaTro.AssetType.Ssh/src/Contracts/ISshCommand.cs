/*
 * Defines the command shape shared by the plain command and its elevation wrappers. Each option is
 * a distinct power of two, so options combine with bitwise OR.
 */
using System;

namespace GartaTro.AssetType.Ssh.Contracts
{ 
    public interface ISshCommand
    {
        string Command { get; set; }
        uint TimeoutSeconds { get; set; }
        SshCommandOptions Options { get; set; }
        string ElevationMethod { get; }
    }

    /// <summary>
    /// Command Options for executing SshCommands
    /// </summary>
    [Flags]
    public enum SshCommandOptions
    {
        None = 0,
        Optional = 1,
        Quiet = 2,
        NoEmptyResult = 4,
        RunElevated = 8, 
    } 
}
