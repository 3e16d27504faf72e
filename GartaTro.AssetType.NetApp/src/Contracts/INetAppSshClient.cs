/*
 * Abstracts the SSH client members used here (connect, disconnect, connection state and command
 * creation) so callers can work against an interface.
 */
using System;
using System.Text;
using Renci.SshNet;

namespace GartaTro.AssetType.NetApp.Contracts
{
    public interface INetAppSshClient : IDisposable
    {
        bool IsConnected { get; }
        SshCommand CreateCommand(string commandText);
        SshCommand CreateCommand(string commandText, Encoding encoding);
        void Connect();
        void Disconnect();
    }
}
