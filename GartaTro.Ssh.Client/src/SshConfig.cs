/*
 * Connection and elevation settings read by the command factory. Port defaults to 22,
 * ConnectionTimeout to 30 seconds, and passwords are held as SecureString.
 */
using System.Security;

namespace GartaTro.Ssh.Client;

public class SshConfig
{        
    public string? Host {get;set;}
    public ushort Port { get; set; } = 22;
    public TimeSpan ConnectionTimeout { get; set; } = TimeSpan.FromSeconds(30);    
    public ElevationMethod ElevationMethod { get; set; }

    public string? SshUsername { get; set; }
    public SecureString? SshPassword { get; set; }        
    public string? SuUsername { get; set; }
    public SecureString? SuPassword { get; set; }
}
