/*
 * Creates, connects and closes the SSH client that the connectors run commands through, all with
 * one ConnectionInfo. GetSshClient converts SSH and socket failures into NetApp exceptions, which
 * the connectors use to decide on retries: authentication failures end the command and connection
 * failures are retried. Both methods hold this instance's lock.
 */
using GartaTro.AssetType.NetApp.Contracts;
using GartaTro.AssetType.NetApp.Exceptions;
using GartaTro.AssetType.NetApp.Resources;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Net.Sockets;

namespace GartaTro.AssetType.NetApp.Helper
{
    public class SshClientHelper : ISshClient
    {
        readonly ITrace trace;
        readonly ConnectionInfo connInfo;

        readonly object _targetLock = new object();

        public SshClientHelper(ITrace trace, ConnectionInfo connInfo)
        {
            Enforce.NotNull(trace, nameof(trace));
            Enforce.NotNull(connInfo, nameof(connInfo));
            this.trace = trace;
            this.connInfo = connInfo;

        }
        /// <summary>
        /// Returns the given client, or a new one when it is null, connected if it was not already.
        /// Callers must keep the returned instance.
        /// </summary>
        public INetAppSshClient GetSshClient(INetAppSshClient netAppSshClient)
        {
            try
            {
                lock (_targetLock)
                {
                    if (netAppSshClient == null)
                    {
                        trace.Debug("Instantiating new SSH connection to " + connInfo.Host + " as " + connInfo.Username + ".");
                        netAppSshClient = new AssetType.NetApp.Config.NetAppSshClient(connInfo);
                    }

                    if (!netAppSshClient.IsConnected)
                    {
                        trace.Debug("SSH is Disconnected. Reconnecting...");
                        netAppSshClient.Connect();
                    }

                    return netAppSshClient;
                }

            }
            catch (SshAuthenticationException ae)
            {
                // Wrong credentials map to NetAppAuthenticationException, which RunCommand
                // rethrows without retrying.
                trace.Warn("Failed to Authenticate", ae);
                throw new NetAppAuthenticationException(Language.Authentication_Failed, ae);
            }
            catch (SocketException soc)
            {
                trace.Error("Network Connectivity Problem", soc);
                // A socket timeout sets Error to "TimeOut", and other socket errors keep the
                // default "ConnectionFailed".
                if (soc.SocketErrorCode == SocketError.TimedOut)
                    throw new NetAppConnectionException("TimeOut", Language.Connect_TimedOut, soc);
                else
                    throw new NetAppConnectionException(Language.Unable_To_Connect, soc);
            }
            catch (Exception otherEx)
            {
                // Any other failure, including one while creating the client, also becomes a
                // NetAppConnectionException, which RunCommand retries.
                trace.Error("Unexpected Error trying to Connect to SSH host", otherEx);
                throw new NetAppConnectionException(Language.Connect_Exception, otherEx);
            }
        }

        /// <summary>
        /// Disconnects the client if it is still connected and then disposes it; a null client is
        /// left alone.
        /// </summary>
        public void CloseSsh(INetAppSshClient netAppSshClient)
        {
            lock (_targetLock)
            {
                if (netAppSshClient != null)
                {
                    trace.Info("Disconnecting SSH connector.");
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
