/*
 * Adapts SSH.NET's SshClient to INetAppSshClient by forwarding each member explicitly to the base
 * class. Callers can then depend on the interface, and Dispose is satisfied by the inherited
 * client.
 */
using GartaTro.AssetType.NetApp.Contracts;

using System.Text;
using Renci.SshNet;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppSshClient : SshClient, INetAppSshClient
    {
        public NetAppSshClient(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }

        bool INetAppSshClient.IsConnected => base.IsConnected;

        SshCommand INetAppSshClient.CreateCommand(string commandText) => base.CreateCommand(commandText);

        SshCommand INetAppSshClient.CreateCommand(string commandText, Encoding encoding) => base.CreateCommand(commandText, encoding);

        void INetAppSshClient.Connect() => base.Connect();

        void INetAppSshClient.Disconnect() => base.Disconnect();
    }
}
