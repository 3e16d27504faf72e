/*
 * Adapts the SSH.NET SshClient to the ISshClient interface, so the connector can be given this
 * client or any other ISshClient implementation. The constructors pass host, port, user, password
 * or key files straight to the base class. The interface members are explicit implementations that
 * forward connection state, command creation, Connect and Disconnect to the base client.
 */
using Renci.SshNet;
using System.Text;

namespace GartaTro.Ssh.Client
{
    public class RapidDiscoverySshClient : SshClient, ISshClient
    {
        public RapidDiscoverySshClient(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }
        
        public RapidDiscoverySshClient(string host, string username, string password) : base(host, username, password)
        {

        }
        public RapidDiscoverySshClient(string host, string username, params PrivateKeyFile[] keyFiles) : base(host, username, keyFiles)
        {
        }
        public RapidDiscoverySshClient(string host, int port, string username, string password) : base(host, port, username, password)
        {
        }
        public RapidDiscoverySshClient(string host, int port, string username, params PrivateKeyFile[] keyFiles) : base(host, port, username, keyFiles)
        {                       
        }

        bool ISshClient.IsConnected => base.IsConnected;

        /// <summary>
        /// This creates an SSH.NET command bound to this connection but does not run it; the
        /// connector calls Execute on the returned object later.
        /// </summary>
        Renci.SshNet.SshCommand ISshClient.CreateCommand(string commandText)
        {
            return base.CreateCommand(commandText);
        }
        Renci.SshNet.SshCommand ISshClient.CreateCommand(string commandText, Encoding encoding)
        {
            return base.CreateCommand(commandText, encoding);
        }
        void ISshClient.Connect() => base.Connect();
        void ISshClient.Disconnect() => base.Disconnect();
    }
}
