/*
 * Adapts the SSH.NET SshClient to INetAppSshClient so that callers depend on the interface; each
 * member forwards to the base class.
 */
using System.Text;
using GartaTro.AssetType.NetApp.Contracts;
using Renci.SshNet;
using SshCommand = Renci.SshNet.SshCommand;

namespace GartaTro.AssetType.NetApp.Config
{
    public class NetAppSshClient : SshClient, INetAppSshClient
    {
        public NetAppSshClient(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
            
        }

        /// <summary>
        /// These explicit implementations are reachable only through an INetAppSshClient reference.
        /// Dispose from IDisposable is supplied by the base class.
        /// </summary>
        bool INetAppSshClient.IsConnected => base.IsConnected;

        SshCommand INetAppSshClient.CreateCommand(string commandText)
        {
            return base.CreateCommand(commandText);
        }

        SshCommand INetAppSshClient.CreateCommand(string commandText, Encoding encoding)
        {
            return base.CreateCommand(commandText, encoding);
        }

        void INetAppSshClient.Connect()
        {
            base.Connect();
        }

        void INetAppSshClient.Disconnect()
        {
            base.Disconnect();
        }
    }
}
