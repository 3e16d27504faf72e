/*
 * Wraps the SSH.NET SshClient so it can be used through the ISshClient contract. The constructors
 * pass each combination of host, optional port, user name and password or key files straight to
 * the base class. The interface members forward connection state, command creation, connect and
 * disconnect to the base unchanged.
 */
namespace GartaTro.AssetType.Ssh.Network
{
    using GartaTro.AssetType.Ssh.Contracts;
    using Renci.SshNet;
    using System;
    using System.Text;

    /// <summary>
    /// SSH client exposed through the <see cref="ISshClient"/> contract.
    /// </summary>
    public class RapidDiscoverySshClient : SshClient, ISshClient, IDisposable
    {
        public RapidDiscoverySshClient(ConnectionInfo connectionInfo)
            : base(connectionInfo)
        {
        }

        public RapidDiscoverySshClient(string host, string username, string password)
            : base(host, username, password)
        {
        }

        public RapidDiscoverySshClient(string host, string username, params PrivateKeyFile[] keyFiles)
            : base(host, username, keyFiles)
        {
        }

        public RapidDiscoverySshClient(string host, int port, string username, string password)
            : base(host, port, username, password)
        {
        }

        public RapidDiscoverySshClient(string host, int port, string username, params PrivateKeyFile[] keyFiles)
            : base(host, port, username, keyFiles)
        {
        }

        /// <summary>
        /// These are explicit interface members, so these forwards run when the client is held as
        /// an ISshClient, while the base members stay callable on the class itself.
        /// </summary>
        bool ISshClient.IsConnected => base.IsConnected;

        SshCommand ISshClient.CreateCommand(string commandText)
        {
            return base.CreateCommand(commandText);
        }

        SshCommand ISshClient.CreateCommand(string commandText, Encoding encoding)
        {
            return base.CreateCommand(commandText, encoding);
        }

        void ISshClient.Connect()
        {
            base.Connect();
        }

        void ISshClient.Disconnect()
        {
            base.Disconnect();
        }
    }
}
