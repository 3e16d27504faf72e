/*
 * Raised when an SSH command overruns. The message is prefixed without a space, for example "Ssh
 * Command Timeout:df".
 */
using System;

namespace GartaTro.AssetType.NetApp.Exceptions
{
    public class NetAppTimeoutException : Exception
    {
        public NetAppTimeoutException() : base("Ssh Command Timeout") { }
        public NetAppTimeoutException(string msg) : base("Ssh Command Timeout:" + msg) { }
    }
}
