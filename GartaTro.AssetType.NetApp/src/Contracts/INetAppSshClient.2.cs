/*
 * Describes the part of an SSH client used here, so other code can work against a substitutable
 * client.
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
