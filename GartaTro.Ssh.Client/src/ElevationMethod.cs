/*
 * Elevation tools the factory can wrap commands with; None leaves commands unwrapped.
 */
namespace GartaTro.Ssh.Client;

public enum ElevationMethod
{
    None,      // No elevation
    Sudo,      // Standard sudo
    Su,        // Switch user
    DoAs,      // For FreeBSD/OpenBSD systems
    PkExec     // For GUI environments
}
