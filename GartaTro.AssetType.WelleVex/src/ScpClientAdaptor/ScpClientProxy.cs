/*
 * Wraps one SSH.NET ScpClient, which Connect replaces on each call, and translates connection and
 * download failures into the adaptor's own exception types. Translation uses exception types and,
 * for SSH and scp errors, matching text in the library's messages; errors that match nothing pass
 * through unchanged. Download and subscribing to Downloading both need a connected client. Dispose
 * disconnects, disposes and forgets the client, after which Connect can start over.
 */
using System;
using System.IO;
using System.Net.Sockets;
using GartaTro.AssetType.WelleVex.ScpClient.Adaptor;
using GartaTro.Collector.Common.Helper;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace GartaTro.AssetType.WelleVex.ScpClientAdaptor
{
    public class ScpClientProxy : IScpClientProxy
    {
        /// <summary>
        /// Null before the first Connect and after Dispose. It is still set when Connect then
        /// fails, but that client is not connected.
        /// </summary>
        private Renci.SshNet.ScpClient _client; 

        public event EventHandler<ScpDownloadEventArgs> Downloading
        {
            add
            {
                // A handler can be attached only after a successful Connect; otherwise this
                // throws.
                ValidateClientConnection();
                _client.Downloading += value;
            }
            remove
            {
                // Removal after Dispose does nothing, which lets WelleVexScpClient unsubscribe
                // after a cancellation has disposed the proxy.
                if (_client != null)
                    _client.Downloading -= value;
            }
        }

        public ConnectionInfo ConnectionInfo => _client?.ConnectionInfo;

        public void Connect(string host, string username, string password)
        {
            Enforce.NotNullOrWhitespace(host, nameof(host));
            Enforce.NotNullOrWhitespace(username, nameof(username));
            Enforce.NotNullOrWhitespace(password, nameof(password));

            // A repeated Connect disposes the previous client before creating the next one.
            _client?.Dispose();

            _client = new Renci.SshNet.ScpClient(host, username, password);

            try
            {
                // SshConnectionException messages not matched below propagate as SSH.NET throws
                // them.
                _client.Connect();
            }
            catch (SocketException socketException)
            {
                // Network-level failures, such as a refused or unreachable host, arrive as
                // SocketException.
                throw new ScpClientFailedToConnectException("Scp Client failed to connect to target machine", socketException);
            }
            catch (SshConnectionException sshConnectionException)
                when (sshConnectionException.Message.Contains("Server response does not contain SSH protocol identification"))
            {
                // Chosen by message text, so a library message that differs falls through to the
                // raw exception.
                throw new ScpClientSshNotSupportedException("SSH is not enabled" , sshConnectionException);
            }
            catch (SshConnectionException sshConnectionException)
                when (sshConnectionException.Message.Contains("Client encryption algorithm not found"))
            {
                throw new ScpClientEncryptionAlgorithmNotSupportedException("Encryption type not supported.", sshConnectionException);

            }
            catch (SshAuthenticationException sshAuthenticationException)
            {
                throw new ScpClientPermissionDeniedException("Invalid username or password", sshAuthenticationException);
            }
        }

        public void Download(string filename, FileInfo fileInfo)
        {
            ValidateClientConnection();

            try
            {
                _client.Download(filename, fileInfo);

            }
            catch (ScpException scpException)
                 when (scpException.Message.Contains("scp: " + filename + ": No such file or directory"))
            {
                // Only the exact scp text for this path is recognised, for example 'scp:
                // /ddr/var/support/autosupport.1: No such file or directory'. Any other
                // ScpException propagates and aborts the whole download.
                throw new ScpClientFileNotFoundException("File wasn't found " + filename, scpException);
            }
        }

        public void Dispose()
        {
            // Disconnects only a connected client; a client whose Connect failed is just disposed.
            if (_client != null && _client.IsConnected)
            {
                _client.Disconnect();
            }

            _client?.Dispose();
            // After clearing, ConnectionInfo returns null and Download throws
            // ScpClientIsNotConnectedException until Connect runs again.
            _client = null;
        }

        private void ValidateClientConnection()
        {
            if (_client == null || _client.IsConnected == false)
            {
                throw new ScpClientIsNotConnectedException("Client needs to be connected before download");
            }
        }
    }
}
