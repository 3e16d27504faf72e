/*
 * Creates, connects and closes the SSH client used by the 7-Mode connector, turning connection
 * errors into the NetApp exception types that RunCommand uses to choose between retrying and
 * giving up. GetSshClient returns a given client as is when connected, connects it when not, or
 * builds a new one from the stored connection info when given null. CloseSsh disconnects and
 * disposes a client, and both methods take the same instance lock.
 */
using GartaTro.AssetType.NetApp.Contracts;
using GartaTro.AssetType.NetApp.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;

namespace GartaTro.AssetType.NetApp.Helper
{
    public class SshClientHelper : ISshClient
    {
        private readonly ITrace trace;
        private readonly ConnectionInfo connInfo;
        /// <summary>
        /// Shared by GetSshClient and CloseSsh so one cannot run while the other holds the lock on
        /// this helper.
        /// </summary>
        private readonly object _targetLock = new object();
        public SshClientHelper(ITrace trace, ConnectionInfo connInfo)
        {
            Enforce.NotNull(trace, nameof(trace));
            Enforce.NotNull(connInfo, nameof(connInfo));
            this.trace = trace;
            this.connInfo = connInfo;
        }

        public INetAppSshClient GetSshClient(INetAppSshClient netAppSshClient)
        {
            try
            {
                // Locked to make sure that the connection reset do not happen while it is being used.
                lock (_targetLock)
                {
                    if (netAppSshClient == null)
                    {
                        trace.Debug($"Instantiating new SSH connection to {connInfo.Host} as {connInfo.Username}.");
                        netAppSshClient = new Config.NetAppSshClient(connInfo);
                    }
                    // A new or dropped client is connected here; a connected one is returned
                    // unchanged.
                    if (!netAppSshClient.IsConnected)
                    {
                        trace.Debug("SSH is Disconnected. Reconnecting...");
                        netAppSshClient.Connect();
                    }
                    return netAppSshClient;
                }
            }
            catch (SshAuthenticationException ex)
            {
                trace.Warn("Failed to Authenticate", ex);
                // Becomes NetAppAuthenticationException, which RunCommand rethrows without
                // retrying.
                throw new NetAppAuthenticationException(Resources.Language.Authentication_Failed, ex);
            }
            catch (SocketException ex)
            {
                trace.Error("Network Connectivity Problem", ex);
                // A socket timeout gets the error code "TimeOut"; other socket errors keep the
                // default "ConnectionFailed".
                if (ex.SocketErrorCode == SocketError.TimedOut)
                    throw new NetAppConnectionException("TimeOut", Resources.Language.Connect_TimedOut, ex);
                else
                    throw new NetAppConnectionException(Resources.Language.Unable_To_Connect, ex);
            }
            catch (Exception ex)
            {
                trace.Error("Unexpected Error trying to Connect to SSH host", ex);
                // Any other failure is also reported as a connection problem, so RunCommand closes
                // the client and retries.
                throw new NetAppConnectionException(Resources.Language.Connect_Exception, ex);
            }
        }

        public void CloseSsh(INetAppSshClient netAppSshClient)
        {
            lock (_targetLock)
            {
                if (netAppSshClient != null)
                {
                    trace.Info("Disconnecting SSH connector.");
                    // Disconnects only a live client but always disposes it; a null client is
                    // ignored.
                    if (netAppSshClient.IsConnected)
                    {
                        netAppSshClient.Disconnect();
                    }
                    netAppSshClient.Dispose();
                    netAppSshClient = null;
                }
            }
        }
    }
}
