/*
 * Minimal SSH.NET client surface the connector uses, so another implementation can be substituted
 * for RapidDiscoverySshClient.
 */
using Renci.SshNet;
using System.Text;

namespace GartaTro.Ssh.Client;

public interface ISshClient:IDisposable
{
    bool IsConnected { get;  }
    Renci.SshNet.SshCommand CreateCommand(string commandText);
    Renci.SshNet.SshCommand CreateCommand(string commandText, Encoding encoding);
    void Connect();
    void Disconnect();
}    
