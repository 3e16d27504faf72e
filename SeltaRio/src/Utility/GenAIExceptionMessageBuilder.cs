/*
 * Maps a connection exception to the text shown to the user: three socket error codes get fixed
 * explanations, any other exception shows its own message, and a blank message falls back to the
 * localized hung-task string.
 */
using System;
using System.Net.Sockets;
using DotNetPLog;

namespace SeltaRio.Utility
{
    public static class GenAIExceptionMessageBuilder
    {
        public const string UnreachableServerMessage =
            "Unable to connect to the target server. Please verify that the hostname/IP address is correct, the server is online, and network connectivity is available.";
        public const string HostDownMessage = "Unable to connect to the target server. The remote host is down.";

        public const string SshPortClosedMessage =
            "SSH connection failed because port 22 is not reachable on the target server. Please ensure the SSH service is running and firewall/security group rules allow inbound SSH access.";

        public static string BuildErrorMessageString(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            // Only the exception itself is tested; a SocketException wrapped as an inner exception
            // goes to the message branch.
            if (exception is SocketException socketException)
            {
                switch (socketException.SocketErrorCode)
                {
                    case SocketError.HostDown:
                        return HostDownMessage;
                    // A refused connection means nothing accepted the connection on the target
                    // port, and it is reported with the SSH port 22 text.
                    case SocketError.ConnectionRefused:
                        return SshPortClosedMessage;
                    case SocketError.HostUnreachable:
                        return UnreachableServerMessage;
                }
            }

            if (!string.IsNullOrWhiteSpace(exception.Message))
            {
                return exception.Message;
            }

            return Strings.GetString(Strings.StringIndex.HungTaskMsg);
        }
    }
}
